using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls.Model.Stress;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : Selvivik.Lib.SchedulerViewModelBase
    {
        /// <summary>
        /// Folds the results gathered so far (one entry per dashboard execution, login or missing
        /// placeholder) into one row per dashboard holding its executions: for each run, the
        /// executions of that run are aggregated into the row's run values by the selected groups. Null when nothing has been
        /// gathered yet. Callers hold the lock on this view model.
        /// </summary>
        private StressRunResultCollection AggregateResults(StressRunResultCollection results)
        {
            if (results == null || results.Count == 0)
            {
                return null;
            }
            StressRunResultCollection aggregated = new StressRunResultCollection();
            foreach (var dashboard in results.Where(r => r.DashboardModel != null).GroupBy(r => r.TcId))
            {
                StressRunResult first = dashboard.First();
                StressRunResult row = new StressRunResult { TcId = first.TcId, RunId = first.RunId, RunIndex = first.RunIndex, DashboardModel = first.DashboardModel, IsMissingItem = dashboard.All(r => r.IsMissingItem) };
                row.DashboardModelCollection = dashboard.Where(r => !r.IsMissingItem).Select(r => r.DashboardModel).ToList();
                foreach (var run in dashboard.GroupBy(r => r.RunIndex).OrderBy(g => g.Key))
                {
                    StressRunResult runResult = new StressRunResult { TcId = first.TcId, RunId = run.First().RunId, RunIndex = run.Key };
                    runResult.DashboardModelCollection = run.Where(r => !r.IsMissingItem).Select(r => r.DashboardModel).ToList();
                    runResult.Aggregate(Settings);
                    row.RunCollection.Add(runResult.RunCollection);
                }
                aggregated.Add(row);
            }
            return aggregated;
        }

        /// <summary>
        /// Shows the aggregated results: the run grid and the per-run bars, and one more point of
        /// the load line (seconds since the run started, users running, average response time of
        /// the dashboards executed so far and responses counted). The point is returned so it can
        /// be stored with the run.
        /// </summary>
        private LineChartModel RefreshAggregateData(StressRunResultCollection data)
        {
            var executed = data.Where(r => r.TcId != -1).SelectMany(r => r.DashboardModelCollection).ToList();
            StressRunDetails details = StressModel.StressRun_Details;
            if (details == null)
            {
                return null;
            }
            details.AvgRunTime = executed.Count > 0 ? executed.Average(d => d.TotalTime) : 0;
            LineChartModel point = new LineChartModel
            {
                TimeStamp = (long)(DateTime.Now - details.StartTime).TotalSeconds,
                ActiveThreads = usersRunning,
                AvgRunTime = details.AvgRunTime,
                Response_Count = details.Response_Counts.Sum(r => r.ResponseCount)
            };
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                RunData = data;
                BarChartCollection = GetBarChartModelCollection(data);
                LineChartCollection.Add(point);
                LineChartCollection.ResumeNotifications();
            });
            return point;
        }

        /// <summary>
        /// The run's final save, once every run has finished or the run was stopped: the end time
        /// is set, the results gathered are aggregated and shown, the last load point is stored
        /// and the run's rows are written to the run history.
        /// </summary>
        private void SaveRunData(List<StressModel> selectedModels)
        {
            try
            {
                StressModel.StressRun_Details.EndTime = DateTime.Now;
                StressRunResultCollection dataFromMemory = null;
                lock (this)
                {
                    dataFromMemory = AggregateResults(this.resultsCollection);
                }
                if (dataFromMemory == null)
                {
                    return;
                }
                LineChartModel lastStressModel = RefreshAggregateData(dataFromMemory);
                if (lastStressModel != null)
                {
                    DBHelper.SaveTPRunUsers(lastStressModel, StressModel.StressRun_Details, BIModel);
                }
                UpdateRunToDatabase(dataFromMemory);
                Logger4Net.Write(LogLevel.Info, string.Format("Results of {0} dashboards saved.", selectedModels.Count));
            }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
        }
    }
}
