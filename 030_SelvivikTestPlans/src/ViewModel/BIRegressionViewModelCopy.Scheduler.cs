/*
 * Loads and charts dashboard run statistics for a BI regression test plan and reacts to user
 * actions on it. LoadScheduler without arguments queries run details for the schedule that matches
 * the current BIModel, and wires OnStatisticsRunScheduleExecuted as that schedule's completion
 * callback; the callback loads test cases for a selected run and refreshes the pie chart. The two
 * filtered LoadScheduler overloads work on the in-memory StatistcsRunModelCollection. One builds
 * average durations per page for one user, the other a per-end-time duration history with
 * benchmark times for one page and user. HandlerEvent accepts dropped BIModels for this plan
 * according to the selected progress step, and SaveTestPlanDetails validates the plan and checks
 * its dashboard refresher pages before saving, with Is_BusyModel's indicator cleared in each
 * finally block.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.CommonControls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Common.Events;
using Selvivik.Common.Behaviors;
using Selvivik.TestPlans.Data;
using Selvivik.Entities;

using ApplicationDispatcher = Selvivik.Common.Behaviors.ApplicationDispatcher;
using Selvivik.Common.Framework.Serialization;
using Selvivik.CommonControls.Constants;
using Selvivik.CommonControls.Utils;
using Selvivik.Data;
using Selvivik.TestPlans.TestPlanPages;
using Selvivik.Common.Security;
using DataStore = Selvivik.Common.Data.DataStore;
using System.Collections.ObjectModel;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.TestPlans.TestPlanPages.Pages;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {

        /// <summary>
        /// Completion callback assigned to the matching schedule in LoadScheduler; anything other
        /// than a DashboardRunHistory is ignored.
        /// </summary>
        private async void OnStatisticsRunScheduleExecuted(object p)
        {
            if (p != null && p is DashboardRunHistory)
            {
                Logger4Net.Write(LogLevel.Error, "Loading run history chart details for selected run.");
                Is_BusyModel.ChangeMessage("Loading run history chart details for selected run.. Please wait...");
                DashboardRunHistory history = (DashboardRunHistory)p;
                // Test cases are fetched only when the run's collection is null or empty, so
                // reselecting a run reuses what was loaded, while the pie chart below is reloaded
                // every time.
                if (history.Collection == null || history.Collection.Count == 0)
                {
                    DBHelper.LoadRunTestCases(this.BIModel, history);
                    // RunHistoryCollection is raised again so bindings pick up the newly loaded
                    // test cases.
                    OnPropertyChanged(() => RunHistoryCollection);
                }
                LoadPieChartData();
            }
        }


        public async override Task LoadScheduler()
        {
            Logger4Net.Write(LogLevel.Error, "Loading statistics details.");
            Is_BusyModel.ChangeMessage("Loading statistics details... Please wait...");
            await Task.Run(() =>
            {
                if (RunHistoryCollection != null)
                {
                    // Only the schedule whose Details equals the current BIModel is loaded; if
                    // none matches, nothing is queried.
                    DashboardRunHistorySchedule schedule = this.RunHistoryCollection.FirstOrDefault(s => s.Details == BIModel);
                    
                    if (schedule != null)
                    {
                        // The schedule's properties, including the completion callback, are all
                        // set before CommandParameters is read for the query below.
                        schedule.TestPlan = this.TestPlan;
                        schedule.Key = BIModel.Mapping;
                        schedule.GetDistinctValues = true;
                        schedule.ExcutionCompleted = OnStatisticsRunScheduleExecuted;
                        schedule.LastExecutedTime = BIModel.LastRunStartTime;
                        // Runs the stored procedure under the user schema; a null DataSet leaves
                        // the run history as it was.
                        DataSet dataSet = DatabaseManager.GetDataSet("dbo.GetAllDashboardRunsDetails", schedule.CommandParameters, Selvivik.Data.DbSession.SchemaType.User);
                        if (dataSet != null)
                        {
                            FormatRunHistory(dataSet, schedule);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds the per-page average duration chart for runs whose BIModel user name equals
        /// value, compared case-sensitively through string.Equals.
        /// </summary>
        public async override Task LoadScheduler(string report, string value)
        {
            try
            {
                await Task.Run(() =>
                {
                    Logger4Net.Write(LogLevel.Error, "Loading selected user statistics.");
                    Is_BusyModel.SetBusyIndicator(true, "Loading selected user statistics.. Please wait...");
                    // Runs lacking Model or BIModel are dropped first so the user name comparison
                    // can dereference them.
                    var filtered = StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null).Where(r => r.Model.BIModel.ActualUserName.Equals(value));
                    ChartModelCollection chartCollection = new ChartModelCollection();
                    foreach (DashboardsRunModel runModel in filtered)
                    {
                        // Runs are grouped by PageName: the first run of a page creates its entry,
                        // and later runs add to its total seconds and its count.
                        ChartModel model = chartCollection.Where(c => c.Name == runModel.Model.PageName).FirstOrDefault();
                        if (model == null)
                        {
                            try
                            {
                                // A run with a missing start or end time contributes 0 seconds to
                                // a newly created entry, which still counts as one run.
                                double duration=0;
                                try
                                {
                                    duration = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                                }
                                catch
                                {
                                    duration = 0;
                                }
                                model = new ChartModel() { Name = runModel.Model.PageName, Category = runModel.Model.PageName, Value = duration, Count = 1 };
                                chartCollection.Add(model);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                            
                        }
                        else
                        {   
                            // For an existing entry, a missing time adds nothing to the total but
                            // the run still counts, so it lowers that page's average.
                            try
                            {
                                model.Value += (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                            }
                            catch
                            {
                            }
                            model.Count += 1;
                        }
                    }
                    foreach (ChartModel c in chartCollection)
                    {
                        // Totals become averages rounded to two places, e.g. two runs of one page
                        // lasting 10 s and 25 s give 35 / 2 = 17.5.
                        c.Value = Math.Round((c.Value / c.Count), 2);
                    }
                    // The collection is assigned as a whole once every entry is filled and
                    // averaged.
                    DashboardAvarageDataCollection = chartCollection;
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the indicator set inside the task, after the task has finished or failed.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Builds a duration history for one page and user, with one chart point per distinct run
        /// end time, in ascending end-time order.
        /// </summary>
        public async override Task LoadScheduler(string report, string user, string type)
        {
            try
            {
                await Task.Run(() =>
                {
                    Logger4Net.Write(LogLevel.Error, "Loading selected dashboard statistics details.");
                    Is_BusyModel.SetBusyIndicator(true, "Loading selected dashboard statistics details.. Please wait...");

                    var filtered = StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null).Where(r => r.Model.PageName.Equals(report) && r.Model.BIModel.ActualUserName.Equals(user)).OrderBy(o => o.EndTime);
                    ChartModelCollection chartCollection = new ChartModelCollection();

                    foreach (DashboardsRunModel runModel in filtered)
                    {
                        // Runs sharing an end time merge into one point whose Value sums their
                        // durations, while BenchmarkValue keeps the first run's figure.
                        ChartModel model = chartCollection.Where(c => c.Time == runModel.EndTime.Value).FirstOrDefault();
                        if (model == null)
                        {
                            try
                            {
                                // Any missing run or benchmark time throws inside this try, so
                                // that run is logged and left out of the chart.
                                model = new ChartModel() 
                                { Name = runModel.Model.PageName, 
                                    Time = runModel.EndTime.Value, 
                                    Value = (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds, 
                                    BenchmarkValue = (runModel.BenchmarkEndTime.Value - runModel.BenchmarkStartTime.Value).TotalSeconds };
                                chartCollection.Add(model);
                            }
                            catch (Exception ex)
                            {
                                Logger4Net.WriteException(ex);
                            }
                        }
                        else
                        {
                            // A merged run with a missing start or end time throws here, outside
                            // the inner try, and ends the whole load in the outer catch.
                            model.Value += (runModel.EndTime.Value - runModel.StartTime.Value).TotalSeconds;
                        }
                    }
                    DashboardHistoryCollection = chartCollection;
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        #region Common Properties


        /// <summary>
        /// Handles the drag and drop completed event
        /// </summary>
        [HandlerOptions(IsSubscribable = true, IsPublisher = false)]
        [EventKey(EventKeys.DragAndDropCompleted)]
        public override async void HandlerEvent(string eventkey, Selvivik.Common.Events.CommonEventArgs e)
        {
            try
            {
                // Only BIModel payloads addressed to this test plan by name, compared
                // case-insensitively, are handled; every other event returns quietly.
                if (e.TypeId == EventArgType.BIModel)
                {
                    if (string.IsNullOrEmpty(e.Name))
                    {
                        return;
                    }
                    if (!TestPlan.Name.Equals(e.Name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return;
                    }
                    if (e.Data != null && e.Data is BIModel)
                    {
                        // At progress step 1 a drop selects this plan's own BIModel with the same
                        // Mapping, or null if none matches.
                        if (SelectedProgressItem.Id == 1)
                        {
                            BIModel model = (BIModel)e.Data;
                            this.BIModel = BICollection.Where(b => b.Mapping == model.Mapping).FirstOrDefault();
                        }
                        else if (SelectedProgressItem.Id == 2)
                        {
                            BIModel model = (BIModel)e.Data;
                            // At progress step 2 the dropped model must carry the same Mapping as
                            // the one already selected; otherwise the user is alerted with the
                            // current mapping and the drop is discarded.
                            if (BIModel.Mapping != model.Mapping)
                            {
                                RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + BIModel.Mapping, Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                                Logger4Net.Write(LogLevel.Warn, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV026") + " " + BIModel.Mapping);
                                return;
                            }
                            // OnBIModelDragged runs on a thread-pool thread, and the handler waits
                            // for it before the finally block clears the busy indicator.
                            await Task.Run(() =>
                            {
                                OnBIModelDragged(model);
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Runs on the early returns too, so the indicator is cleared after every event.
                Is_BusyModel.SetBusyIndicator(false);
            }

        }

        /// <summary>
        /// Save test plan details on save action
        /// </summary>
        /// <remarks></remarks>
        private async void SaveTestPlanDetails(object p)
        {
            try
            {
                // On the server this returns at once, and the finally block still clears the
                // indicator.
                if (GlobalSharedData.Instance.IsServer)
                    return;
                Logger4Net.Write(LogLevel.Error, "Save test plan details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");
                bool IsValidated = Validate();
                // Failed validation shows a resource-string alert through the dispatcher and stops
                // without saving.
                if (!IsValidated)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters { Content = ResourceManager.Instance.GetString("T_10030"), Header = "Alert", Owner = System.Windows.Application.Current.MainWindow });
                        });
                    }

                    return;
                }
                if (!GlobalSharedData.Instance.IsServer)
                {
                    // The tree copy of this plan, found by Id, decides from its child pages
                    // whether saving may go ahead.
                    TestPlan TestPlanUI = TreeModelData.Instance.TestPlanCollection.Where(t => t.Id == TestPlan.Id).FirstOrDefault();
                    TestPlan dashboard = TestPlanUI.Children.Where(t => t.PageType == TestPlanPageType.Dashboard).FirstOrDefault();
                    // No Dashboard child but an execution log child means the refresher must be
                    // executed first, so saving is blocked.
                    if (dashboard == null)
                    {
                        TestPlan refreshLog = TestPlanUI.Children.Where(t => t.PageType == TestPlanPageType.DashboardRefreshExecutionLog).FirstOrDefault();
                        if (refreshLog != null)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                // The alert is owned by the main window's first owned window when
                                // one is open, otherwise by the main window.
                                RadWindow.Alert(new DialogParameters { Content = "Please execute Summary Dashboard Refresher from right click option before updating", Header = "Alert", Owner = Application.Current.MainWindow.OwnedWindows.Count > 0 ? Application.Current.MainWindow.OwnedWindows[0] : Application.Current.MainWindow });
                            });
                            return;
                        }
                    }
                    else
                    {
                        // With a Dashboard child present, a job status child means the refresher
                        // must be scheduled first, so saving is blocked.
                        TestPlan jobStatus = TestPlanUI.Children.Where(t => t.PageType == TestPlanPageType.DashboardRefreshJobStatus).FirstOrDefault();
                        if (jobStatus != null)
                        {
                            IsValidated = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters { Content = "Please schedule Summary Dashboard Refresher from right click option before updating", Header = "Alert", Owner = Application.Current.MainWindow.OwnedWindows.Count > 0 ? Application.Current.MainWindow.OwnedWindows[0] : Application.Current.MainWindow });
                            });
                            return;
                        }
                    }
                }

                // Reached only when validation passed and neither refresher condition applied.
                await SaveTestPlanData();
                
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
        #endregion
    }
}
