/*
 * Loads the run history for a BI report and the status charts built from it, for display in the
 * view model. OnLoadHistoryAction reads runs and chart rows through DBHelper, merges new runs into
 * ReportsRunHistoryCollection on the dispatcher, builds ChartCollection, selects the latest run
 * and passes it to OnRunHistorySelectionChanged. LoadRunHistoryGraph takes a selected run, reloads
 * its report when no load is in progress, and then applies the "All" results filter.
 * OnLoadHistoryDetailsAction loads one run's test cases, re-checks Tableau data filters, and
 * groups results by final status into PieChartCollection. Is_BusyModel.IsStillLoadingData is the
 * shared flag that tells LoadRunHistoryGraph whether a detail load is running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Selvivik.ArchitectedInterfaces;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Report;
using ChartModel = Selvivik.CommonControls.Model.PowerBI.ChartModel;
using ChartModelCollection = Selvivik.CommonControls.Model.PowerBI.ChartModelCollection;
using EStatus = Selvivik.CommonControls.Model.Report.EStatus;
using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIReportViewModel : SchedulerViewModelBase
    {
        public async Task LoadRunHistoryGraph(object param)
        {
            try
            {
                // Any argument that is not a ReportRunHistory, including null, ends the call
                // before anything is logged or loaded.
                if (!(param is ReportRunHistory))
                    return;

                Logger4Net.Write(LogLevel.Debug, "Loading run history chart details for selected run.");
                ReportRunHistory Sel_runHistory = (ReportRunHistory)param;

                // A run with Id 0 or less, or a load still in progress, skips the report reload,
                // but the "All" filter below is still applied.
                if (Sel_runHistory != null && Sel_runHistory.Id > 0 && !Is_BusyModel.IsStillLoadingData)
                {
                    await LoadRunHistoryReport(Sel_runHistory);
                }
                await ResultsSelectionAction("All");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the caller's task always completes
                // normally.
                Logger4Net.WriteException(ex);
            }
        }

        private async Task OnLoadHistoryDetailsAction(ReportRunHistory Sel_runHistory)
        {
            // The busy indicator and loading flag are set before the try, and the finally block
            // resets both whether loading succeeds or throws.
            Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            Is_BusyModel.IsStillLoadingData = true;
            try
            {
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                Logger4Net.Write(LogLevel.Debug, "Report Load Run History.");
                ReportRunHistory runHistory = null;
                PieChartCollection.Clear();
                // The run is looked up by Id in the already loaded history list, so a run missing
                // from that list skips test case loading.
                runHistory = ReportsRunHistoryCollection.Where(r => r.Id == Sel_runHistory.Id).FirstOrDefault();
                if (runHistory != null)
                {
                    // Fills the run's test case collection from the database for the current
                    // BIModel.
                    Selvivik.TestPlans.Data.DBHelper.LoadRunTestCases(BIModel, runHistory);

                    if (runHistory != null)
                    {
                        // Resets the result filter so only All is checked, matching the full list
                        // assigned to History_collection below.
                        Is_All_Checked = true;
                        Is_Pass_Checked = false;
                        Is_Fail_Checked = false;
                        Is_Warning_Checked = false;
                        Is_Error_Checked = false;
                        Is_Running_Checked = false;
                        foreach (var r in runHistory.Collection)
                        {
                            // Only Tableau results in "Data" format are re-checked, and each
                            // enabled comparison can only set Fail, never restore another status.
                            if (r.Model.BIModel != null && r.Model.BIModel.BI_Type.softwareType == BISoftware.TABLEAU && r.Model.SelectedFormat == "Data")
                            {
                                ObservableCollection<TableauFilter> tableauFilters = new ObservableCollection<TableauFilter>();
                                if (Settings.CompareFilters)
                                {
                                    // Both comparisons share the same filter list by ref; the
                                    // second call passes false to compare applied filters instead.
                                    if (r.Compare_Filters(ref tableauFilters) == RunStatus.Failed)
                                    {
                                        r.final_runStatus = EStatus.Fail;
                                    }
                                }
                                if (Settings.CompareAppliedfilters)
                                {
                                    if (r.Compare_Filters(ref tableauFilters, false) == RunStatus.Failed)
                                    {
                                        r.final_runStatus = EStatus.Fail;
                                    }
                                }
                            }
                            OnPropertyChanged(() => r.final_runStatus);
                        }
                          
                        
                        // History_collection is replaced with a new collection built from the
                        // run's results, rather than updated in place.
                        History_collection = new ReportRunModelCollection(runHistory.Collection);
                    }
                }
                // The flag is cleared before the charts are built; the finally block clears it
                // again if an exception happens first.
                Is_BusyModel.IsStillLoadingData = false;
                ChartModelCollection Temp_collection = new ChartModelCollection();
                ChartModelCollection chartModelCollection = new ChartModelCollection();

                // Colours are taken in the order the status groups appear, so a thirteenth group
                // would index past this array and throw, which the catch below logs.
                string[] colors = { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926" };

                OnPropertyChanged(() => ReportsRunHistoryCollection);
                var rpcollection = runHistory.Collection;
                // Results are grouped by final status, e.g. five results with three Pass and two
                // Fail give two slices with Count 3 and 2.
                var selList = from rp in rpcollection
                              group rp by new { rp.final_runStatus } 
                        into g
                              select new { g.Key.final_runStatus, Count = g.Count(), DisplayName = g.Key.final_runStatus.GetEnumDescription() };
                int Index = 0;
                foreach (var item in selList.ToList())
                {
                    Temp_collection.Add(new ChartModel()
                    {
                        Value = item.Count,
                        Count = item.Count,
                        Name = item.DisplayName,
                        Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[Index]))
                    });
                    Index++;
                }
                // The pie slices are re-sorted by RunStatus, so their order does not follow the
                // grouping order used to pick colours.
                PieChartCollection = new ChartModelCollection(Temp_collection.OrderBy(r => r.RunStatus));
            }
            catch (Exception ex)
            {
                // Logging is sent through the application dispatcher rather than written directly
                // from the catch block.
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
            finally
            {
                Is_BusyModel.IsStillLoadingData = false;
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private async Task OnLoadHistoryAction(object arg)
        {
            try
            {
                Logger4Net.Write(LogLevel.Debug, "Report Load Run History.");
                // Both database reads run before the dispatcher call, and only the collection and
                // selection updates are dispatched.
                ReportRunHistoryCollection collection = DBHelper.LoadRunHistory(TestPlan, BIModel);
                ChartModelCollection chart_Datacollection = DBHelper.LoadRunHistoryChartData(TestPlan, BIModel);
                ChartModelCollection cCollection = new ChartModelCollection();
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Only runs whose Id is not yet listed are appended, so reloading does not
                    // duplicate entries; the list is then rebuilt newest first.
                    var old_hists = collection.Where(r => !(ReportsRunHistoryCollection.Select(c => c.Id).ToList()).Contains(r.Id)).OrderByDescending(o => o.Time).ToList();
                    foreach (var h in old_hists)
                    {
                        ReportsRunHistoryCollection.Add(h);
                    }
                    ReportsRunHistoryCollection = new ReportRunHistoryCollection(ReportsRunHistoryCollection.OrderByDescending(o => o.Time));
                    OnPropertyChanged(() => ReportsRunHistoryCollection);
                    string[] colors = { "#FF8EBC00", "#FF25A0DA", "#FFEB7A2A", "#FFD8E404", "#FF309B46", "#FF16ABA9", "#FFF3AB9D", "#FFC3AB9D", "#FF13FB9D", "#FF93FB9D", "#FF93FB9D", "#FF478926" };
                    // For each run, chart rows with the same Time are merged by Id, Time and
                    // display name; CheckIndex restarts at 0 per run, so each run's first new name
                    // takes the first colour.
                    foreach (var hist in collection)
                    {
                        int CheckIndex = 0;
                        List<ChartModel> chartModel = chart_Datacollection.Where(r => r.Time == hist.Time).ToList();
                        foreach (var item in chartModel)
                        {
                            var check = cCollection.Where(r => r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName).Count();
                            if (check == 0)
                            {
                                cCollection.Add(new ChartModel()
                                {
                                    Id = item.Id,
                                    Time = item.Time,
                                    Value = item.Count,
                                    Name = item.DisplayName,
                                    Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[CheckIndex]))
                                });
                                CheckIndex++;
                            }
                            else
                            {
                                var x = cCollection.Where(r => r.Id == item.Id && r.Time == item.Time && r.Name == item.DisplayName).FirstOrDefault();
                                // Repeated rows are summed, e.g. rows (Id 4, Pass, 2) and (Id 4,
                                // Pass, 3) at one time give a single entry with Value 5.
                                x.Value = x.Value + item.Count;
                            }
                        }
                    }
                    var Temp_collection = new ChartModelCollection(cCollection.OrderByDescending(o => o.Time));
                    if (ChartCollection != null)
                        ChartCollection.Clear();
                    // OrderBy is stable, so entries with equal RunStatus keep the newest-first
                    // order set by Temp_collection.
                    ChartCollection = new ChartModelCollection(Temp_collection.OrderBy(k => k.RunStatus));
                    // The run with the latest Time is selected, and the same value is then passed
                    // to OnRunHistorySelectionChanged.
                    SelectedRunHistory = ReportsRunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                });
                await OnRunHistorySelectionChanged(SelectedRunHistory);
            }
            catch (Exception ex)
            {
                Selvivik.Common.Behaviors.ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Logger4Net.WriteException(ex);
                });
            }
        }
    }
}
