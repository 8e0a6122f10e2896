/*
 * Loads physical query run history and reports and shows the selected run's results in the view
 * model. LoadRecentRunHistoryNewAsync reads runs from the database, merges them into the history
 * list on the dispatcher, selects the newest run and passes it to OnRunHistorySelectionChanged.
 * That handler calls LoadRunHistoryNewAsync, which loads the run's test cases, resets the status
 * filters and builds pie chart slices per final status. The IsStillLoadingData flag on
 * Is_BusyModel is shared state that stops a second run load from starting while one is in
 * progress.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Selvivik.CommonControls.Model.PhysicalQuery;
using Telerik.Windows.Data;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {
        private async Task LoadRunHistoryNewAsync(PhysicalQueryHistoryModel Sel_runHistory)
        {
            // Both busy flags are set before any work and are cleared in the finally block, so the
            // indicator is turned off even when loading throws.
            this.Is_BusyModel.SetBusyIndicator(true, "Loading ...");
            this.Is_BusyModel.IsStillLoadingData = true;
            try
            {
                Logger4Net.Write(LogLevel.Info, "Physical Query Load Run History. selected history run");
                PhysicalQueryHistoryModel selected_item = null;
                // The run is looked up again by Id so that the test cases are loaded into the
                // instance held in the history collection, not into whatever object the caller
                // passed.
                selected_item = this.PhyQuery_HistoryModelCollection.Where(o => o.Id == Sel_runHistory.Id).FirstOrDefault();

                if (selected_item != null)
                {
                    DBHelper.LoadRunTestCases(this.TestPlan.BIModel, selected_item);
                    if (selected_item != null)
                    {
                        // Resetting the filters to All with every other status unchecked makes the
                        // new History_collection display every test case of the run.
                        this.Is_All_Checked = true;
                        this.Is_Pass_Checked = false;
                        this.Is_Fail_Checked = false;
                        this.Is_Warning_Checked = false;
                        this.Is_Error_Checked = false;
                        this.Is_Running_Checked = false;
                        this.History_collection = new PhysicalQueryRunModelCollection(selected_item.Collection);
                    }

                }
                this.Is_BusyModel.IsStillLoadingData = false;

                this.OnPropertyChanged(() => this.PhyQuery_HistoryModelCollection);
                #region " Populate Chart data"

                ChartModelCollection PieChartCollection = new ChartModelCollection();
                var colors = new[]
                 {
                     "#FF8EBC00",
                     "#FF25A0DA",
                     "#FFEB7A2A",
                     "#FFD8E404",
                     "#FF309B46",
                     "#FF16ABA9",
                     "#FFF3AB9D",
                     "#FFC3AB9D",
                     "#FF13FB9D",
                     "#FF93FB9D",
                     "#FF93FB9D",
                     "#FF478926"
                 };
                this.OnPropertyChanged(() => this.PhyQuery_HistoryModelCollection);

                // Groups the run's test cases by final status, one chart entry per distinct
                // status; for example Pass, Pass, Fail gives Pass with count 2 and Fail with count
                // 1.
                var list = selected_item.Collection.GroupBy(i => new { Status = i.final_runStatus }).Select(grp => new { DisplayName = grp.Key.Status.ToString(), Status = grp.Key.Status, Count = grp.Count() }).ToList();

                int j = 0;

                foreach (var item in list)
                {
                    // j grows by 2 each pass and is halved here, so the first group gets
                    // colors[0], the second colors[1], and so on in list order.
                    PieChartCollection.Add(new ChartModel { Value = item.Count, Count = item.Count, Name = item.DisplayName, Color = new SolidColorBrush(HexToColor.GetColorFromHexString(colors[j / 2])) });
                    j = j + 2;
                }
                this.PieChartCollection = PieChartCollection;
                #endregion " Populate Chart data"
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                });
            }
            finally
            {
                this.Is_BusyModel.IsStillLoadingData = false;
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
        private async Task LoadRecentRunHistoryNewAsync()
        {
            Logger4Net.Write(LogLevel.Info, "Physical Query Load Run History.");
            // The database read happens on the calling thread; only the collection updates below
            // are dispatched.
            PhysicalQueryHistoryModelCollection collection = DBHelper.LoadRunHistory(this.TestPlan, this.BIModel);

            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                //add only new history data
                var listHistory = collection
                            .Where(r => !this.PhyQuery_HistoryModelCollection.Select(c => c.Id).ToList().Contains(r.Id))
                            .OrderByDescending(o => o.Time).ToList();

                foreach (var item in listHistory)
                {
                    this.PhyQuery_HistoryModelCollection.Add(item);
                }

                // The list is rebuilt in descending Time order, so runs appended above end up in
                // the same newest-first order as the rest.
                this.PhyQuery_HistoryModelCollection =
                    new PhysicalQueryHistoryModelCollection(
                        this.PhyQuery_HistoryModelCollection.OrderByDescending(o => o.Time));

                this.OnPropertyChanged(() => this.PhyQuery_HistoryModelCollection);

                // Ordering ascending and taking the last item selects the run with the latest
                // Time, or null when the list is empty.
                this.SelectedRunHistory =
                    this.PhyQuery_HistoryModelCollection.OrderBy(o => o.Time).LastOrDefault();

            });


            // A null selection makes the handler return without loading anything.
            await this.OnRunHistorySelectionChanged(this.SelectedRunHistory);


        }

        private async Task LoadPhysicalQueryModelNewAsync()
        {
            try
            {
                Logger4Net.Write(LogLevel.Info, "Physical Query Load.");

                var collection = DBHelper.LoadReports(this.TestPlan, this.BIModel);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    // Reports that have not been saved exist only in memory, so they are appended
                    // to the freshly loaded collection to keep them after the reload.
                    var list = this.PhyQuery_ModelCollection.Where(s => !s.IsSaved).ToList();
                    foreach (var item in list)
                    {
                        collection.Add(item);
                    }
                    this.PhyQuery_ModelCollection = collection;

                    this.OnPropertyChanged(() => this.PhyQuery_ModelCollection);

                    this.PhyQuery_ModelCollection = collection;
                });
            }
            catch (Exception ex)
            {
                ApplicationDispatcher.Instance.Dispatch(() =>
                {

                });
            }

        }

        public async Task OnRunHistorySelectionChanged(object param)
        {
            try
            {
                var Sel_runHistory = param as PhysicalQueryHistoryModel;
                if (Sel_runHistory == null)
                    return;
                Logger4Net.Write(LogLevel.Info, "Loading run history chart details for selected run.");
                // The run is loaded only for a positive Id and when no other load is in progress;
                // otherwise the current history stays as it is.
                if (Sel_runHistory.Id > 0 && !this.Is_BusyModel.IsStillLoadingData)
                    await this.LoadRunHistoryNewAsync(Sel_runHistory);
                // The All results filter is applied after every non-null selection, including when
                // the load above was skipped.
                await this.ResultsSelectionAction("All");
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }
}
