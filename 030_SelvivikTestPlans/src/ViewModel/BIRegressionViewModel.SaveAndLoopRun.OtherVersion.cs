/*
 * Stores dashboards through the service and runs one case of a parallel run. BISave writes only on
 * a server that is not benchmarking. It inserts new models and updates the others in parallel,
 * keeps the plan's cache in step, and reports success unless a Next step is under way; on every
 * path the plan is then marked saved. LoopRun, the parallel loop body, checks for cancellation
 * before each dashboard run.
 */
namespace Selvivik.TestPlans.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using Selvivik.Common;
    using Selvivik.Common.Behaviors;
    using Selvivik.Common.Constants;
    using Selvivik.Common.Logging;
    using Selvivik.Common.Utils;
    using Selvivik.CommonControls.Model;
    using Selvivik.CommonControls.Model.Dashboard;
    using Selvivik.CommonControls.View;
    using Selvivik.Data;
    using Selvivik.Entities;
    using Selvivik.Lib;
    using Selvivik.TestPlans.Service;
    using Selvivik.TestPlans.View;
    using Telerik.Windows.Controls;
    using static Selvivik.CommonControls.Constants.ApplicationConstants;
    using static Selvivik.CommonControls.Constants.ViewName;

    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Save DashboardModel collection to database
        /// </summary>
        /// <param name="collection">Dashboard models to save</param>
        public async Task BISave(List<DashboardModel> collection)
        {
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark)
            {
                bool save_status = false, update_status = false;
                var degree_parallel = 0;
                // A missing or non-numeric SaveRecordsInParallel parses to 0, which gives one save
                // at a time; a value of "4" lets up to four saves run at once.
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out degree_parallel);
                var options = new ParallelOptions() { MaxDegreeOfParallelism = degree_parallel == 0 ? 1 : degree_parallel };
                Parallel.ForEach(collection, options, data =>
                {
                    if (data.IsNew)
                    {
                        Inlight_Service_Proxy.InvokeService((x) => x.SaveDashboardModelDetails(data));
                        save_status = true;
                        // A new model's cache entry is replaced, so the cache holds the object
                        // just saved under its Id.
                        if (TestPlan.Cache.ContainsKey(data.Id))
                            TestPlan.Cache.Remove(data.Id);
                        TestPlan.Cache.Add(data.Id, data);

                        // Logging goes through the dispatcher, onto the application's UI thread,
                        // because this body runs on the loop's worker threads.
                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Debug, $"{data.PageName} saved."));
                    }
                    else
                    {
                        // Comparison files kept for the dashboard are removed before its details
                        // are updated; with no explorer, this step is skipped.
                        comparisonFilesExplorer?.DeleteFiles(data);
                        Inlight_Service_Proxy.InvokeService((x) => x.UpdateDashboardModelDetails(data));
                        update_status = true;
                        // An updated model is only taken out of the cache, not put back.
                        if (TestPlan.Cache.ContainsKey(data.Id))
                            TestPlan.Cache.Remove(data.Id);

                        ApplicationDispatcher.Instance.Dispatch(() => Logger4Net.Write(LogLevel.Debug, $"{data.PageName} updated."));
                    }
                });

                // When a batch holds both new and existing models, only the save message is shown.
                if (!IsNext && save_status)
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        InfoMessageDialog messageDialog = new InfoMessageDialog(ApplicationMessage.BISAVE_SUCCESS, images.greentick);
                        messageDialog.Show();
                        messageDialog.Close();
                    });
                else if (!IsNext && update_status)
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        InfoMessageDialog messageDialog = new InfoMessageDialog(ApplicationMessage.BIUPDATE_SUCCESS, images.greentick);
                        messageDialog.Show();
                        messageDialog.Close();
                    });
            }
            // Runs on every path, also off the server or while benchmarking, so the plan counts as
            // saved and the dashboard list rebinds.
            TestPlan.Has_UnsavedData = false;
            OnPropertyChanged(() => DashboardCollection);
        }

        /// <summary>
        /// Executes LoopRun method.
        /// </summary>
        /// <param name="dashboard">Dashboard to run</param>
        /// <param name="loopstate">Loop state handler</param>
        private async void LoopRun(DashboardsRunModel dashboard, ParallelLoopState loopstate)
        {
            // Break stops new iterations from starting, and this one returns without running
            // the dashboard.
            if (VerifyCancellationToken())
            {
                loopstate.Break();
                return;
            }

            // Because LoopRun is async void, the loop's iteration ends at the first await inside
            // DashboardRun rather than when the dashboard finishes.
            await DashboardRun(dashboard);
        }
    }
}
