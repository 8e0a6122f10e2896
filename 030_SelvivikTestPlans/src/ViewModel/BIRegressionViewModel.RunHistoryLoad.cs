/*
 * Loads a test plan's run history and turns it into chart data. DashboardLoad reads every run and
 * its chart rows through DBHelper, appends only runs newer than those already in
 * RunHistoryCollection, rebuilds the per-run chart entries, then selects the latest run and passes
 * it to the selection handler. LoadRunHistory takes one chosen run and looks it up by Id in that
 * same RunHistoryCollection. It then loads the run's test cases, resets the status flags and
 * builds a pie chart of case counts per status. Both methods log exceptions through the
 * application dispatcher instead of rethrowing them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using Selvivik.CommonControls;
using System.Windows.Media.Animation;
using System.Diagnostics;
using System.Windows.Controls;
using Selvivik.Common.Logging;
using BusinessObjects.DSWS.Session;
using Selvivik.Common;
using Selvivik.Common.Security;
using Selvivik.Common.Behaviors;
using System.Security.Cryptography.X509Certificates;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using System.Windows.Media.Effects;
using Selvivik.Common.Helper;
using System.Linq.Expressions;
using Selvivik.TestPlans.Data;
using Selvivik.Entities;
using Selvivik.Common.Configuration;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase,IDisposable
    {

        public async Task LoadRunHistory(DashboardRunHistory Sel_runHistory)
        {
            ConfigurationHelper.SetCultureSettings();
            // The busy indicator raised here is lowered in the finally block, even after the inner
            // catch has logged an exception.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Is_BusyModel.IsStillLoadingData = true;
            try
            {
                try
                {
                    
                    Logger4Net.Write(LogLevel.Debug, "Dashboard Load Run History.");
                    DashboardRunHistory result = null;
                    // Clearing first means a load that throws leaves an empty pie chart rather
                    // than the previous run's slices.
                    PieChartCollection.Clear();


                    // Only the argument's Id is used. The instance worked on comes from
                    // RunHistoryCollection, so a run not yet added there by DashboardLoad gives
                    // null.
                    result = RunHistoryCollection.Where(o => o.Id == Sel_runHistory.Id).FirstOrDefault();
                                                                                                       

                    if (result is null == false)
                    {
                        DBHelper.LoadRunTestCases(BIModel, result);
                        if (result is null == false)
                        {
                            // The status flags return to the All state on every successful lookup,
                            // before History_collection is replaced with the run's entries.
                            Is_All_Checked = true;
                            Is_Pass_Checked = false;
                            Is_Fail_Checked = false;
                            Is_Warning_Checked = false;
                            Is_Error_Checked = false; 
                            Is_Running_Checked = false;
                            History_collection = new DashboardsRunModelCollection(result.Collection);
                        }
                    }


                    
                    Is_BusyModel.IsStillLoadingData = false;

                    ChartModelCollection collection = new ChartModelCollection();
                    ChartModelCollection cCollection = new ChartModelCollection();
                    var colors = new string[] { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926" };
                 OnPropertyChanged(() => RunHistoryCollection);
                  
                  
                    // Groups the run's entries by RunStatus and takes each group's label from its
                    // first entry. For example, five passed and two failed entries give two
                    // slices, with values 5 and 2.
                    var historyCount = result.Collection.GroupBy(o => o.RunStatus).Select(o => new { DisplayName = o.FirstOrDefault().DisplayName, status = o.Key, count = o.Count() }).ToList();
                            int i = 0; foreach (var item in historyCount)
                            {
                                // Colours come from the palette by group position, so the first
                                // status group gets the first colour.
                                collection.Add(new ChartModel { Value = item.count, Count = item.count, Name = item.DisplayName, Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[i])) });
                                i++;
                            }                    
                    
                            // A new collection is assigned instead of refilling the cleared one.
                            PieChartCollection = collection;
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(ex);
                    });
                }
            }
            finally
            {
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator(false);
                
            }
        }




        public async Task DashboardLoad()
        {
            ConfigurationHelper.SetCultureSettings();
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Dashboard Load Run History.");
                // The whole history is read on every call; the filter below decides what is
                // actually added.
                DashboardRunHistoryCollection collection = DBHelper.LoadRunHistory(TestPlan, BIModel);

                var chart_Datacollection = DBHelper.LoadRunHistoryChartData(TestPlan, BIModel);
                ChartModelCollection cCollection = new ChartModelCollection();

                // A run counts as new only if it is later than every run already held. With held
                // times 10:00 and 11:00, loaded runs at 9:00, 11:00 and 12:00 add only 12:00. An
                // empty collection accepts every loaded run.
                var newRuns = collection.Where(o => !RunHistoryCollection.Any(r => r.Time >= o.Time)).OrderByDescending(o => o.Time).ToList();
                
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    foreach (DashboardRunHistory run in newRuns)
                    {
                        RunHistoryCollection.Add(run);
                    }
                    // Rebuilding keeps the list newest first after appending, and the property
                    // change announces the replacement to bindings.
                    RunHistoryCollection = new DashboardRunHistoryCollection(RunHistoryCollection.OrderByDescending(o => o.Time));
                    OnPropertyChanged(() => RunHistoryCollection);
                    var colors = new string[] { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926" };
                    foreach (var hist in collection)
                    {
                        // Chart rows are matched to a run by Time alone.
                        var result = chart_Datacollection.Where(r => r.Time == hist.Time).ToList();
                        int i = 0;
                        foreach (var item in result)
                        {
                            // Entries are keyed by Id, Time and DisplayName, so a repeated key is
                            // merged rather than added twice.
                            int c = cCollection.Where(r => r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName)?.Count()??0;
                            if (c == 0)
                            {
                                // The colour index restarts at 0 for each run, so a run's first
                                // row takes the first palette colour.
                                cCollection.Add(new ChartModel { Id = item.Id, Time = item.Time, Value = item.Count, Name = item.DisplayName, Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[i])) });
                            }
                            else
                            {
                                var model = cCollection.Where(r => r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName).FirstOrDefault();
                                // Merged rows sum their counts; rows with Count 3 and 4 under one
                                // key give a Value of 7.
                                model.Value += item.Count;
                            }
                            i++;
                        }
                    }
                    var newCollection = new ChartModelCollection(cCollection.OrderByDescending(o => o.Time));
                    if (ChartCollection !=null)
                    {
                        // The old collection is emptied before the property is pointed at the new,
                        // time-descending one.
                        ChartCollection.Clear();
                    }
                    ChartCollection = newCollection;
                    // Picks the run with the latest Time, or null when the history is empty.
                    SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                });
                // The handler receives SelectedRunHistory as it stands after the Dispatch call
                // returns.
                await OnRunHistorySelectionChangedAsync(SelectedRunHistory);
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }
    }
}
