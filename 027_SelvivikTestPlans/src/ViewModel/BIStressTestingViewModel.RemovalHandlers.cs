/*
 * Removes stress dashboards and test plan run history for this view model, and raises the event
 * that asks for the run history view. RemoveSelectedDashboards collects the checked dashboards and
 * asks for confirmation. It then drops them in parallel, removing each from the shared collection
 * on the dispatcher and from the database when it has been saved. The two dialog-closed handlers
 * act only on a true dialog result. They delete either every run of the test plan or the selected
 * run, then prune the chart, status and history collections to match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        #region Command Actions

        #region RemoveSelectedDashboards

        /// <summary>
        /// Shows the busy indicator for the whole operation, and the finally block clears it again
        /// on every path, including the early returns and failures.
        /// </summary>
        void RemoveSelectedDashboards()
        {
            try
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                // Takes a snapshot of the checked rows, so the loop below can remove items from
                // StressDataCollection without disturbing its own enumeration.
                List<StressModel> updateStressDataCollection =
                    StressDataCollection.Where(r => r.IsSelected).ToList();
                // With nothing selected, the user gets the 0xBIV028 alert and the method returns
                // before any confirmation or deletion.
                if (updateStressDataCollection == null || updateStressDataCollection.Count == 0)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(
                            new DialogParameters()
                            {
                                Content = new TextBlock
                                {
                                    MaxWidth = 350,
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection
                                        .GetMessage("0xBIV028").ToString()
                                },
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                        Logger4Net.Write(LogLevel.Fatal,
                            GlobalSharedData.Instance.ErrorMessageCodeCollection
                                .GetMessage("0xBIV028").ToString());
                    });
                    return;
                }

                // The flag is written inside the dispatched confirmation call and read right after
                // it, so declining (false) aborts without touching any data.
                bool isConfirmed = false;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    isConfirmed = RadWindowConfirmation.Confirm(
                        GlobalSharedData.Instance.ErrorMessageCodeCollection
                            .GetMessage("0xBIV029").ToString());
                    Logger4Net.Write(LogLevel.Fatal,
                        GlobalSharedData.Instance.ErrorMessageCodeCollection
                            .GetMessage("0xBIV029").ToString());
                });
                if (!isConfirmed)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }

                // A missing or non-numeric SaveRecordsInParallel value leaves the count at 0,
                // which maps to one worker. For example, "4" allows up to four dashboards to be
                // dropped at once.
                int yetToBeSavedRecordsCount = 0;
                int.TryParse(
                    ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"],
                    out yetToBeSavedRecordsCount);
                var parallelOptions = new ParallelOptions();
                parallelOptions.MaxDegreeOfParallelism =
                    yetToBeSavedRecordsCount == 0 ? 1 : yetToBeSavedRecordsCount;
                Parallel.ForEach(updateStressDataCollection, parallelOptions, page =>
                {
                    // Removal from the bound collection is marshalled to the dispatcher, while the
                    // database drop runs on the parallel worker thread.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        StressDataCollection.Remove(page);
                    });
                    // Only rows with a positive Id are dropped from the database; unsaved rows are
                    // just removed from the list.
                    if (page.Id > 0)
                    {
                        DBHelper.DropDashboard(page.Id, BIModel);
                        Logger4Net.Write(LogLevel.Debug, page.PageName + " removed.");
                    }
                });
                // Raised once, after all parallel work has finished, rather than once per removed
                // row.
                OnPropertyChanged(() => StressDataCollection);
            }
            catch
            {
                // Any exception from the confirmation, parsing or parallel drops ends up here and
                // is shown and logged as message 0xBIV045.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RadWindow.Alert(
                        new DialogParameters()
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = GlobalSharedData.Instance.ErrorMessageCodeCollection
                                    .GetMessage("0xBIV045").ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    Logger4Net.Write(LogLevel.Fatal,
                        GlobalSharedData.Instance.ErrorMessageCodeCollection
                            .GetMessage("0xBIV045").ToString());
                });
            }
            finally
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Is_BusyModel.SetBusyIndicator(false);
                });
            }
        }

        #endregion RemoveSelectedDashboards

        #endregion

        #region Methods

        #region RunHistoryCollectionView_Clicked

        /// <summary>
        /// Notifies subscribers with the name "RunHistoryView" and tag "false" and no data payload.
        /// When no handler is attached, nothing happens.
        /// </summary>
        void RunHistoryCollectionView_Clicked()
        {
            if (OnDataChange != null)
            {
                OnDataChange(this,
                    new CommonEventArgs { Data = null, Name = "RunHistoryView", Tag = "false" });
            }
        }

        #endregion

        /// <summary>
        /// Runs when the delete-all confirmation closes. Only an explicit true result proceeds;
        /// false or null leaves everything unchanged.
        /// </summary>
        void DeleteAllTestPlanHistoryConfirmation_Closed(object s, WindowClosedEventArgs args)
        {
            if (args.DialogResult == true && args.DialogResult != null)
            {
                // The in-memory results are cleared first, then the runs are removed from the
                // database, then every chart and history collection is emptied.
                RunHistoryData.Clear();
                DBHelper.RemoveAllTestPlanRuns(TestPlan, BIModel);
                ChartCollection.Clear();
                PieChartCollection.Clear();
                ChartStatCollection.Clear();
                RunHistoryCollection.Clear();
                Logger4Net.Write(LogLevel.Debug, "Cleared all runs.");
            }
        }

        /// <summary>
        /// Runs when the single-run delete confirmation closes. It removes SelectedRunHistory from
        /// the database and from every collection keyed by its Id.
        /// </summary>
        void SelectedTestPlanHistoryDeleteConfirmation_Closed(object s,
            WindowClosedEventArgs args)
        {
            if (args.DialogResult == true && args.DialogResult != null)
            {
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);
                Logger4Net.Write(LogLevel.Debug, SelectedRunHistory.TP_Name + " " + SelectedRunHistory.Time + " removed.");
                // Matches are copied to a list first, because removing from ChartCollection while
                // enumerating the query would fail.
                List<ChartModel> removeCharts =
                    ChartCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                foreach (ChartModel chartModel in removeCharts)
                {
                    ChartCollection.Remove(chartModel);
                }

                List<ChartStatusModel> removeChartsStatuses =
                    ChartStatCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                foreach (ChartStatusModel chartModel in removeChartsStatuses)
                {
                    ChartStatCollection.Remove(chartModel);
                }

                RunHistoryCollection.Remove(SelectedRunHistory);
                // Reselects the remaining run with the latest Time. For example, after deleting
                // the 10:00 run from 09:00/10:00/11:00, the 11:00 run becomes selected. The result
                // is null when no runs remain.
                SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                if (SelectedRunHistory != null)
                {
                    // Rebuilds the displayed results from the new selection's runs, with
                    // duplicates removed.
                    RunHistoryData = new StressRunResultCollection(SelectedRunHistory.StressRunsCollection.Distinct());
                }
                else if (RunHistoryData != null)
                {
                    // With no run left to show, the existing results are emptied instead of being
                    // replaced.
                    RunHistoryData.Clear();
                }

                OnPropertyChanged(() => ChartCollection);
                OnPropertyChanged(() => ChartStatCollection);
            }
        }

        #endregion


    }
}
