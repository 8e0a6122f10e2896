/*
 * Runs the compare report for each dashboard run result with a limited number of concurrent
 * workers. It also holds small helpers that mark a run aborted, save the runs and select the
 * newest run history entry. Each run item goes to a report controller that the plugin loader
 * supplies for the BI model's database type. SelectLatestRunHistory picks an entry by Time, then
 * raises change notifications and calls the selection handler so the history and chart views
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using System.ComponentModel;
using Telerik.Windows.Data;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Task;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Selvivik.Core;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model.Dashboard;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        private void RunDashboardsInParallel()
        {
            DashboardsRunModelCollection models = this.DashboardsRunResultCollection;
            var options = new ParallelOptions();
            // A setting of 0 means one report at a time; a setting of 4 lets up to four run items
            // be in progress together.
            options.MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports;
            // Once Task_Canceller is cancelled, Parallel.ForEach starts no further items and ends
            // by throwing OperationCanceledException.
            options.CancellationToken = Task_Canceller.Token;
            Parallel.ForEach(models, options, async (run_item, loopstate) =>
            {
                // The plugin loader is asked for a controller separately for every run item, with
                // this view model passed in.
                var runHistoryController = PluginsLoader.PluginsLoaderInstance.GetObjectInstance(this.BIModel.DataBaseType, this) as IRunHistoryReportController;
                // run_item is the lambda's own parameter, so anything the controller assigns
                // through ref replaces only that local variable, not the element in the
                // collection.
                runHistoryController.RunCurrentCompareReport(ref run_item);
            });
        }

        private static void MarkRunAborted(DashboardsRunModel f)
        {
            // All three status fields are set together so the run status, the prompt status and
            // the final status all read Aborted.
            f.RunStatus = EStatus.Aborted;
            f.Prompt_RunStatus = EStatus.Aborted;
            f.final_runStatus = EStatus.Aborted;
        }

        private void SaveRuns()
        {
            this.SaveOrUpdateTcRuns();
        }

        private void SelectLatestRunHistory()
        {
            // With several entries the one with the latest Time is chosen, and with exactly one
            // that entry is chosen. With none, SelectedRunHistory keeps its old value, but the
            // notifications and the handler below still run.
            if (this.RunHistoryCollection.Count > 1)
            {
                this.SelectedRunHistory = this.RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
            }
            else if (this.RunHistoryCollection.Count == 1)
            {
                this.SelectedRunHistory = this.RunHistoryCollection.OrderBy(o => o.Time).FirstOrDefault();
            }
            OnPropertyChanged(() => this.RunHistoryCollection);
            OnPropertyChanged(() => this.ChartCollection);
            // The handler is called directly with the current selection, so dependent data is
            // rebuilt even when the selection has not changed.
            this.OnRunHistorySelectionChanged(this.SelectedRunHistory);
        }
    }
}
