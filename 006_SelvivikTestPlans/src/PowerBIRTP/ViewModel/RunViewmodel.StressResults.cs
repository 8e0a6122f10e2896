/*
 * Manages one test plan's run view: it closes and disposes it when its tab closes, reloads it from
 * the current step's parameters, and on each save timer tick writes the stress run figures
 * gathered so far to run history. The timer handler calls SaveStressResults, which takes a
 * snapshot of resultsCollection under a lock through AggregateResults. That snapshot is grouped by
 * report, run id and run index, padded by AddMissingItems so every report appears at every run
 * index, and merged per report by PopulateRunCollection. Each merged row is then inserted or
 * updated in the database. The chart properties feed bindings, and most of them create an empty
 * collection on first read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using LineChartModel = Selvivik.CommonControls.Model.PowerBI.LineChartModel;
using RunInformationCollection = Selvivik.CommonControls.Model.PowerBI.RunInformationCollection;
using BarChartModelCollection = Selvivik.CommonControls.Model.PowerBI.BarChartModelCollection;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;
using Selvivik.Lib;
using Telerik.Windows.Data;
using System.Diagnostics;
using System.Windows.Controls;
using System.Timers;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunViewmodel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Acts only when the closed plan has this view model's plan id and the selected tab shows
        /// a plan of the same name; other close events leave e untouched.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                var tp = (TestPlan)e.Data;
                var tabmodel = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (tp.Id == TestPlan.Id && tabmodel!=null && tabmodel.TestPlan.Name==TestPlan.Name)
                {
                    // Closing is the default, and only unsaved data can turn it off.
                    e.Close = true;
                    if (TestPlan.Has_UnsavedData == true)
                    {
                        if (!e.isApplicationClose)
                        {
                            Telerik.Windows.Controls.DialogParameters p = new Telerik.Windows.Controls.DialogParameters();
                            p.Owner = Application.Current.MainWindow;
                            p.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            p.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            // Accepting the dialog allows the close and drops the unsaved flag;
                            // any other result keeps the tab open with the flag still set.
                            p.Closed += (s, args) =>
                            {
                                if (args.DialogResult == true)
                                {
                                    e.Close = true;
                                    TestPlan.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    TestPlan.Has_UnsavedData = true;
                                }
                            };
                            Telerik.Windows.Controls.RadWindow.Confirm(p);
                        }
                        else
                        {
                            // When the whole application closes, no dialog is shown; the event is
                            // marked as having unsaved data and the close of this plan is refused.
                            TestPlan.Has_UnsavedData = true;
                            e.HasUnsavedData = true;
                            e.Close = false;
                        }
                    }
                    // Teardown runs only while e.Close is true: pending tasks are cancelled, the
                    // close handler is unsubscribed so a later event cannot reach a disposed
                    // instance, and the instance is disposed.
                    if (e.Close)
                    {
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        this.Dispose();
                    }
                }
            }
        }


        private void UnInitializeData()
        {
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
        }
        /// <summary>
        /// Hides the base Dispose, runs the disposing path, forces a garbage collection and skips
        /// finalization.
        /// </summary>
        public new void Dispose()
        {
            Dispose(true);
            GC.Collect();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The run models are cleared only on the first disposing call; the disposed flag is set
        /// and the base Dispose is called on every call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    RunModelCollection.Clear();
                }


            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reloads the plan, connection, settings and workspace collection from the current step's
        /// parameters, then clears the busy indicator and goes back to the run view; an exception
        /// at any step ends the method silently and skips the steps after it.
        /// </summary>
        public void RefreshModelLoaded()
        {
            try
            {
                TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                BIModel = CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIConnection) as BIModel;
                // Settings are read from the plan just loaded, so this step must follow the
                // TestPlan assignment.
                Settings.LoadSettings(TestPlan.Settings.ToString());
                WorkspaceCollection = (PBITestCaseBaseCollection)CurrentStep.Parameters.GetParameterValue(ConstantNames.PBITestCaseBaseModel_Collection);
                BusyModel.SetBusyIndicator(false);
                BacktoRunCommand.Execute();
            }
            catch
            {

            }

        }



        /// <summary>The save timer of a stress run stores the figures gathered so far.</summary>
        private async void OnTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var continueAutoRefresh = true;

            try
            {
                // Saves only for a stress run whose run details exist, keyed by that run's test
                // plan run id; a failure is logged at Info level and the timer keeps running.
                if (TestPlan.IsStressRun && PBITestCaseBaseRunModel.PBIRun_Details != null)
                    SaveStressResults(PBITestCaseBaseRunModel.PBIRun_Details.TestPlanRunId);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(LogLevel.Info, ex);
            }
        }


        public RadObservableCollection<LineChartModel> LineChartCollection
        {
            get => _lineChartCollection;
            set
            {
                _lineChartCollection = value;
                OnPropertyChanged(() => LineChartCollection);
            }
        }

        /// <summary>
        /// A null value reads back as an empty string, so bindings never receive null.
        /// </summary>
        public string AvarageLoginTime
        {
            get
            {
                if (string.IsNullOrEmpty(_avarageLoginTime))
                    _avarageLoginTime = string.Empty;
                return _avarageLoginTime;
            }
            set
            {
                _avarageLoginTime = value;
                OnPropertyChanged(() => AvarageLoginTime);
            }
        }

        /// <summary>
        /// Stores each report's figures of the stress run so far as the run history's stress rows:
        /// a report's row is inserted the first time and updated after.
        /// </summary>
        private void SaveStressResults(int runId)
        {
            PBITestRunResultCollection results;
            // The aggregation runs under a lock on this instance; the database writes after it run
            // outside the lock.
            lock (this)
            {
                results = AggregateResults(resultsCollection);
            }
            // Null means aggregation failed and was logged, so nothing is written on this tick.
            if (results == null)
                return;
            foreach (PBITestRunResult result in results.Where(r => r.DashboardModel != null))
            {
                // A test case run id of 0 means this report has no history row for the run yet, so
                // the row is inserted; otherwise the existing row is updated.
                int tcRunId = Selvivik.TestPlans.Data.DBHelper.GetTestCaseRunId(BIModel, result.DashboardModel.TestCaseId, TestPlan.Id, runId);
                if (tcRunId != 0)
                    Selvivik.TestPlans.Data.DBHelper.UpdateResultToRunHistory(result, BIModel, TestPlan, runId, tcRunId);
                else
                    Selvivik.TestPlans.Data.DBHelper.SaveResultToRunHistory(result, BIModel, TestPlan, runId);
            }
        }

        private PBITestRunResultCollection AggregateResults(PBITestRunResultCollection resultsCollection)
        {
            PBITestRunResultCollection results = null;

            try
            {
                // Null entries are skipped. Each group takes the first entry's DashboardModel,
                // collects the models of entries not flagged as missing, and combines all the
                // entries' RunCollections into one.
                var data = resultsCollection.Where(m => m != null).GroupBy(m => new { m.TcId,m.RunId,m.RunIndex })
                    .Select(grp => new PBITestRunResult
                    {
                        TcId = grp.Key.TcId,
                        RunId = grp.Key.RunId,
                        RunIndex = grp.Key.RunIndex,
                        DashboardModel = (grp.Select(k => k.DashboardModel) == null) ?
                                        new PBITestCaseBaseRunModel() :
                                        grp.Select(k => k.DashboardModel).FirstOrDefault(),
                        DashboardModelCollection = (grp.Where(d => d.IsMissingItem).Select(k => k.DashboardModel) == null) ?
                                                   new List<PBITestCaseBaseRunModel>() :
                                                   grp.Where(d => !d.IsMissingItem).Select(k => k.DashboardModel).ToList(),
                        RunCollection = new RunInformationCollection(grp.Select(k => k.RunCollection) == null ?
                                        new List<RunInformationCollection>() :
                                        grp.Select(k => k.RunCollection).ToList())
                    }).ToList();

                // Padding must come before the merge so that every report carries an entry for
                // each run index when its runs are combined.
                AddMissingItems(data);

                // Any exception above is logged with its stack trace and leaves results null.
                results =  PopulateRunCollection(data);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Warn, ex.StackTrace);
            }

            return results;
        }

        /// <summary>
        /// Merges the grouped results into one row per report id, keeping the first row met for
        /// each id.
        /// </summary>
        private PBITestRunResultCollection PopulateRunCollection(List<PBITestRunResult> results)
        {
            var aggregateResults = new Selvivik.CommonControls.Model.PowerBI.PBITestRunResultCollection();

            try
            {
                foreach (var runResult in results)
                {
                    // Each row is aggregated with the current settings before it is sorted or
                    // merged.
                    runResult.Aggregate(Settings);

                    // Sorting by GroupId and then GroupName keeps the run order stable between
                    // ticks.
                    runResult.RunCollection = new Selvivik.CommonControls.Model.PowerBI.RunInformationCollection(
                                                  runResult.RunCollection.OrderBy(r => r.GroupId)
                                                      .ThenBy(r => r.GroupName)
                                              );

                    var existing = aggregateResults
                                    .Where(c => c.TcId == runResult.TcId)
                                    .FirstOrDefault();

                    if (existing == null)
                    {
                        aggregateResults.Add(runResult);
                    }
                    else
                    {
                        // A later row with the same id adds its runs to the first row and is not
                        // added itself; the combined runs are then sorted again.
                        existing.RunCollection.Add(runResult.RunCollection);

                        existing.RunCollection = new Selvivik.CommonControls.Model.PowerBI.RunInformationCollection(
                                                     existing.RunCollection.OrderBy(r => r.GroupId)
                                                         .ThenBy(r => r.GroupName)
                                                 );

                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Warn, ex.StackTrace);
            }

            return aggregateResults;
        }


        /// <summary>
        /// Pads the list so each report id appears once per distinct run index. For example, if
        /// report A has rows at run index 0 and 1 and report B only at 0, one row is added for B at
        /// run index 1 with RunId 2 and an empty model list.
        /// </summary>
        private static void AddMissingItems(List<PBITestRunResult> results)
        {
            try
            {
                // The indexes and each run's rows are copied to lists first, so adding rows to
                // results does not disturb the loops.
                var runIndexes = results.Select(s => s.RunIndex).Distinct().ToList();

                foreach (var run in runIndexes)
                {

                    var currentRun = results.Where(r => r.RunIndex == run).ToList();

                    foreach (var item in currentRun)
                    {
                        foreach (var runIndex in runIndexes)
                        {
                            // Rows added earlier in this loop count here, so no report gets two
                            // added rows for the same index.
                            var existing = results.Where(d => d.RunIndex == runIndex).ToList().Where(d => d.TcId == item.TcId).FirstOrDefault();

                            if (existing == null)
                            {
                                results.Add(new PBITestRunResult
                                {
                                    TcId = item.TcId,
                                    DashboardModelCollection = new List<PBITestCaseBaseRunModel>(),
                                    RunIndex = runIndex,
                                    RunId = (int)runIndex + 1
                                });
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Warn, ex.StackTrace);
            }
        }


        /// <summary>
        /// Created empty on first read so bindings never see null; unlike LineChartCollection,
        /// which can return null until set.
        /// </summary>
        public RadObservableCollection<LineChartModel> BarChartData
        {
            get
            {
                if (_barChartData == null)
                    _barChartData = new RadObservableCollection<LineChartModel>();
                return _barChartData;
            }
            set
            {
                _barChartData = value;
                OnPropertyChanged(() => BarChartData);
            }
        }

        /// <summary>
        /// Created empty on first read; assigning a new collection raises change notification so
        /// bound charts rebind.
        /// </summary>
        public BarChartModelCollection BarChartCollection
        {
            get
            {
                if (_barChartCollection == null)
                    _barChartCollection = new BarChartModelCollection();
                return _barChartCollection;
            }
            set
            {
                _barChartCollection = value;
                OnPropertyChanged(() => BarChartCollection);
            }
        }

        /// <summary>
        /// Created empty on first read, the same way as BarChartCollection.
        /// </summary>
        public ChartModelCollection ChartCollection
        {
            get
            {
                if (_chartCollection == null)
                    _chartCollection = new ChartModelCollection();
                return _chartCollection;
            }
            set
            {
                _chartCollection = value;
                OnPropertyChanged(() => ChartCollection);
            }
        }
    }
}
