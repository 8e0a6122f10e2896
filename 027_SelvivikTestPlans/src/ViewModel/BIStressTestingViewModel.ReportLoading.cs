/*
 * Rebuilds the display data of a stress-testing view model from stored results.
 * LoadReportsCollection replaces StressDataCollection with dashboards read through DBHelper and
 * keeps the current entries still marked as not yet loaded. OnSelectedRunHistory turns one run
 * history into three views: a pie chart of its six outcome counts, one line-chart point per eRun
 * value holding averaged durations for four result groups, and grid columns and rows for its runs.
 * It then rebuilds ChartModeCollection and StatCollection from the entries of ChartCollection and
 * ChartStatCollection whose Status is true, each one sorted. Both methods share Is_BusyModel and
 * call SetBusyIndicator with no arguments in their finally blocks.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.TestPlans;
using Selvivik.Common.Behaviors;
using System.Windows.Media;
using Selvivik.Common.Logging;
using Selvivik.Common.Configuration;
using Selvivik.Entities;
using Selvivik.Common.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Builds a new collection from DBHelper.LoadDashboards for the current TestPlan and
        /// BIModel, then appends the current entries whose Status equals
        /// StressModel.NotYetLoadedStatus, so those entries survive the reload. Nothing checks for
        /// duplicates between the two sources. If loading throws, the exception is logged and the
        /// previous StressDataCollection stays, because the assignment only happens after loading
        /// succeeds.
        /// </summary>
        private async Task LoadReportsCollection()
        {
            try
            {

                Logger4Net.Write(LogLevel.Debug, "Loading test case details.");
                    Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                        //Load test cases
                        StressModelCollection collection = DBHelper.LoadDashboards(TestPlan, BIModel);

                        // This filter reads the collection that is currently assigned, so it must
                        // run before the assignment below replaces it.
                        foreach (StressModel dashboard in StressDataCollection.Where(d => d.Status == StressModel.NotYetLoadedStatus).ToList())
                        {
                            collection.Add(dashboard);
                        }

                    StressDataCollection = collection;
                OnPropertyChanged(() => StressDataCollection);
                }
            catch (Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                    // Runs whether loading succeeds or throws, so the busy indicator is updated in
                    // both cases.
                    Is_BusyModel.SetBusyIndicator();
                }
            }
        //captures time based execution status and duration information to be displayed in the chart
        private async Task OnSelectedRunHistory(StressTestRunHistory runHistory)
        {
            // The parameter feeds only the pie chart and the null check. The run test cases, the
            // line chart, the grid and the log message all read SelectedRunHistory, so the results
            // agree only when the caller passes the currently selected history.
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Stays true until LoadRunTestCases returns. The finally block clears it again in
                // case an exception skips that step.
                Is_BusyModel.IsStillLoadingData = true;

                ConfigurationHelper.SetCultureSettings();
                var historyTime = runHistory;

                ConfigurationHelper.SetCultureSettings();

                if(SelectedRunHistory != null)
                {
                    Logger4Net.Write(LogLevel.Debug, SelectedRunHistory.TP_Name + " "+ 
                        SelectedRunHistory.Time + " selected.");
                }               

                // A null history clears only the pie chart. The line chart, grid and status
                // collections keep their previous contents.
                if (historyTime != null)
                {

                    //stat Chart
                    var m = new ChartModelCollection
                    {
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.Total, Name = "Total" },
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.Success, Name = "Success" },
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.Warning, Name = "Warning" },
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.Failed, Name = "Failed" },
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.Error, Name = "Error" },
                        new ChartModel { Id = historyTime.Id, Time = historyTime.Time, Value = (double)historyTime.TimedOut, Name = "Timed Out" }
                    }; 


                // Runs before the loops below that read SelectedRunHistory.StressRunsCollection.
                DBHelper.LoadRunTestCases(BIModel, SelectedRunHistory);
                    Is_BusyModel.IsStillLoadingData = false;


                    //Line Chart
                    var chartLineModelCollection = new ChartModelCollection();
                   
                    // Produces one line-chart point per eRun value in eRunArray. Each point
                    // averages, across all runs in the history, the Duration of the
                    // TestCaseResult, AfterApply, AfterFilter and AfterRefresh entries for that
                    // eRun.
                    foreach (eRun k in eRunArray)
                        
                    {  
                        // The sums and counters restart for each eRun, so a point never mixes
                        // values from different run types.
                        double durationSum = 0, durationSumAvg = 0 , durationSumMax = 0 , durationSumMin = 0 , durationSumCount = 0;
                        int counterDuration = 0, counterDurationMax=0, counterDurationMin=0 , counterDurationCount =0 ;
                        

                        
                        foreach (StressRunResult result in SelectedRunHistory.StressRunsCollection)
                        {
                            string count, duration, maxRunTime, minRunTime, bytesPerSec;

                             
                            count = result.RunCollection.Where(r=> r.GroupType == eGroup.RepeatCount && r.RunIndex == k)
                                .Select(s=>s.StressTestResult.ItemCount).FirstOrDefault();
                            if(Convert.ToDouble(count) >0)
                            {
                                #region Line Chart
                                duration = result.RunCollection.Where(r => r.RunIndex == k && r.GroupType == eGroup.TestCaseResult)
                               .Select(s => s.StressTestResult.Duration).FirstOrDefault();
                                if(!String.IsNullOrEmpty(duration))
                                {
                                    try
                                    {
                                        // A duration that fails to parse adds nothing but is still
                                        // counted, because the counter increment sits outside the
                                        // try. For example, durations "2.5", "x" and "3.5" give a
                                        // sum of 6 and a counter of 3, so the average is 2.0
                                        // rather than 3.0.
                                        durationSum = durationSum + Convert.ToDouble(duration);
                                    }
                                    catch
                                    {
                                        durationSum = durationSum +0;
                                    }
                                    counterDuration++;
                                }
                                 

                                // The same averaging, applied to the AfterApply durations that
                                // feed maxruntimeValue.
                                maxRunTime = result.RunCollection.Where(r => r.RunIndex == k && r.GroupType == eGroup.AfterApply)
                               .Select(s => s.StressTestResult.Duration).FirstOrDefault();
                                if (!String.IsNullOrEmpty(maxRunTime))
                                {
                                    try
                                    {
                                        durationSumMax = durationSumMax + Convert.ToDouble(maxRunTime);
                                    }
                                    catch
                                    {
                                        durationSumMax = durationSumMax + 0;
                                    }
                                    counterDurationMax++;
                                }

                                // The same averaging, applied to the AfterFilter durations that
                                // feed minruntimevalue.
                                minRunTime = result.RunCollection.Where(r => r.RunIndex == k && r.GroupType == eGroup.AfterFilter)
                               .Select(s => s.StressTestResult.Duration).FirstOrDefault();
                                if (!String.IsNullOrEmpty(minRunTime))
                                {
                                    try
                                    {
                                        durationSumMin = durationSumMin + Convert.ToDouble(minRunTime);
                                    }
                                    catch
                                    {
                                        durationSumMin = durationSumMin + 0;
                                    }
                                    counterDurationMin++;
                                }
                                
                                // The same averaging, applied to the AfterRefresh durations that
                                // feed bytespersecvalue.
                                bytesPerSec = result.RunCollection.Where(r => r.RunIndex == k && r.GroupType == eGroup.AfterRefresh)
                               .Select(s => s.StressTestResult.Duration).FirstOrDefault();
                                if (!String.IsNullOrEmpty(bytesPerSec))
                                {
                                    try
                                    {
                                        durationSumCount = durationSumCount + Convert.ToDouble(bytesPerSec);
                                    }
                                    catch
                                    {
                                        durationSumCount = durationSumCount + 0;
                                    }
                                    counterDurationCount++;
                                }
                                #endregion
                            }
                        }

                        #region Line chart        
                        // When a counter is zero its sum is also 0, so the fallback yields 0 and
                        // avoids dividing by zero. Otherwise the value is the mean rounded to two
                        // decimals; for example, 7 over 3 gives 2.33. The color is looked up in
                        // colors by the eRun key and cast to Brush.
                        chartLineModelCollection.Add(new ChartModel
                        {
                            Id = SelectedRunHistory.Id,
                            Time = SelectedRunHistory.Time,
                            runCode = k.ToString(),
                            avgruntimeValue = counterDuration == 0 ? Math.Round(durationSum, 2) : Math.Round(durationSum / counterDuration, 2),
                            maxruntimeValue = counterDurationMax == 0 ? Math.Round(durationSumMax, 2) : Math.Round(durationSumMax / counterDurationMax, 2),
                            minruntimevalue = counterDurationMin == 0 ? Math.Round(durationSumMin, 2) : Math.Round(durationSumMin / counterDurationMin, 2),
                            bytespersecvalue = counterDurationCount == 0 ? Math.Round(durationSumCount, 2) : Math.Round(durationSumCount / counterDurationCount, 2),
                            Name = "Total",
                            Color = (System.Windows.Media.Brush)colors[k]
                        });
                        #endregion

                    }              
                    // The line-chart points go into ChartCollection, which is then replaced by a
                    // copy ordered by Time, newest first.
                    ChartCollection.Clear();
                    ChartCollection.Add(chartLineModelCollection);
                    ChartCollection = new ChartModelCollection(
                ChartCollection.OrderByDescending(c => c.Time));

                    //Pie Chart
                    PieChartCollection = m;

                    // The grid columns come from the same runs that RunHistoryData shows as rows
                    // below.
                    ObservableCollection<ColumnDefinition> tempRunHistoryColumnCollection = UpdateColumnCollection(
                   SelectedRunHistory.StressRunsCollection, true);
                    RunHistoryColumnCollection = tempRunHistoryColumnCollection;

                    if (SelectedRunHistory != null)
                    {
                        // Distinct drops repeated items, using the element type's equality, so
                        // each run appears once in the grid.
                        RunHistoryData = new StressRunResultCollection(SelectedRunHistory.StressRunsCollection.Distinct());
                    }

                    //line Chart

                    var filterChartModeCollection = ChartCollection.Where(cm => cm.Status == true).AsEnumerable();


                    // Copies the ChartCollection entries whose Status is true. The steps that
                    // follow rebuild ChartModeCollection from these entries sorted by Name, using
                    // _SMCollection as an intermediate copy.
                    var newChartModeCollection = new ChartModelCollection();
                    foreach (var cm in filterChartModeCollection)
                    {
                        newChartModeCollection.Add(cm);

                    }
                    // A non-null ChartModeCollection is replaced with an empty one here, so its
                    // earlier contents are discarded before the filtered entries are added.
                    if (ChartModeCollection != null)
                    {
                        ChartModeCollection = new ChartModelCollection();
                    }


                    _SMCollection = new ChartModelCollection();
                    ChartModeCollection.Add(newChartModeCollection);
                    foreach (var cm in ChartModeCollection)
                    {
                        _SMCollection.Add(cm);
                    }

                    var TempChartModeCollection = _SMCollection.OrderBy(v => v.Name);
                    ChartModeCollection = new ChartModelCollection();
                    foreach (var cm in TempChartModeCollection)
                    {
                        ChartModeCollection.Add(cm);

                    }

                    // The same rebuild for statistics: the ChartStatCollection entries with Status
                    // true end up in StatCollection ordered by runCode, by way of _SCollection.
                    var filterStatCollection = ChartStatCollection.Where(cm => cm.Status == true).AsEnumerable();
                    var newChartStatModeCollection = new ChartStatusCollection();
                    foreach (var ss in filterStatCollection)
                    {
                        newChartStatModeCollection.Add(ss);
                    }

                    if (StatCollection != null)
                    {
                        StatCollection = new ChartStatusCollection();
                    }
                    _SCollection = new ChartStatusCollection();
                    StatCollection.Add(newChartStatModeCollection);
                    foreach (var cm in StatCollection)
                    {
                        _SCollection.Add(cm);
                    }

                    var TempStatModeCollection = _SCollection.OrderBy(v => v.runCode);
                    StatCollection = new ChartStatusCollection();
                    foreach (var cm in TempStatModeCollection)
                    {
                        StatCollection.Add(cm);

                    }

                    IEnumerable<string> n = _StatCollection.Select(cm => cm.runCode).Distinct();                    
                    // Only StatCollection gets an explicit change notification here.
                    OnPropertyChanged(() => StatCollection);
                }

                else
                {
                    PieChartCollection.Clear();
                }
                
            }
            catch (Exception ex)
            {
                // The exception is logged through ApplicationDispatcher, so the write is handed to
                // the dispatcher instead of running directly in this catch block.
                ApplicationDispatcher.Instance.Dispatch(() =>
                    Logger4Net.WriteException(ex));
            }
            finally
            {
                // Clears both busy flags whether or not an exception occurred, including when
                // LoadRunTestCases fails before its own reset.
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator();
            }
        }

    }
}
