/*
 * Loads test run history for the selected test plan and keeps the current run and result selection
 * in step with it. LoadData marks the plan busy and converts ReportsRunHistoryCollection on a
 * worker thread. It keeps only finished runs, newest first, and preselects the latest run.
 * LoadRunHistoryReportOnSelectionChanged loads the report for a chosen run, resets the results
 * filter and selects that run's first entry. The two handlers at the end move their work onto the
 * thread pool.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Security;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.CommonControls.ViewModel;
using Selvivik.CommonControls;
using System.Windows.Markup;
using Selvivik.Lib;
using Selvivik.Entities;
using Selvivik.Data;
using Selvivik.TestPlans.PowerBIRTP.Views;
using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    public partial class RunHistoryViewModel : SchedulerViewModelBase, IViewModel
    {
        #region LoadData
        public async System.Threading.Tasks.Task LoadData()
        {
            try
            {
                // The busy indicator and the busy-cursor event raised below are both undone in the
                // finally block, even if loading fails.
                this.BusyModel.SetBusyIndicator(true, "Loading ...");

                var session = this.Test_Plan;
                var args = new CommonEventArgs();
                args.Data = this.Test_Plan;
                args.IsBusy = true;

                EventsHandler.RaiseOnBusyCursorChanged(session, args);

                Logger4Net.Write(LogLevel.Debug, "Report Load Run History.");

                // The conversion runs on the thread pool so the UI stays responsive while the
                // collection is built.
                PBITestCaseRunHistoryCollection testRunHistory = await System.Threading.Tasks.Task.Run<PBITestCaseRunHistoryCollection>(() => ConvertIntoReportLoadRunHistory(this.ReportsRunHistoryCollection));

                // Status is upper-cased before matching, so "Success", "Failed" and "Running" keep
                // the first two and drop the third. The kept runs are ordered by their parsed
                // start time, latest first.
                var newRuns = testRunHistory.Where(x => x.LastRunDetail.Status.ToUpper().Contains("SUCCESS") || x.LastRunDetail.Status.ToUpper().Contains("FAIL")).OrderByDescending(x => ParseTestDate(x.StartTime)).ToList();
                // The field is assigned through the dispatcher so the change happens on the UI
                // thread.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    this.newRuns = newRuns;
                });
                // The selection comes from the unconverted collection, not from the filtered runs.
                // FirstOrDefault leaves it null when the collection is empty.
                this.SelectedRunHistory = this.ReportsRunHistoryCollection.OrderByDescending(x=>ParseTestDate(x.StartTime)).FirstOrDefault();

                await System.Threading.Tasks.Task.Run(() =>
                {
                });
            }
            catch (Exception ex)
            {
                // Load errors are shown to the user on the UI thread rather than only logged.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    WpfMessageBox.ShowError(ex.Message, ApplicationInfo.Name);
                });
            }
            finally
            {
                this.BusyModel.SetBusyIndicator(false);

                EventsHandler.RaiseOnBusyCursorChanged(this.Test_Plan, new CommonEventArgs { Data = this.Test_Plan, IsBusy = false });
            }
        }
        #endregion

        #region LoadRunHistoryCollection
        private async System.Threading.Tasks.Task LoadRunHistoryReportOnSelectionChanged(Object param)
        {
            try
            {
                if (param != null && param is PBITestCaseRunHistory)
                {
                    Logger4Net.Write(LogLevel.Debug, "Loading run history chart details for selected run.");
                    var testRepHistory = param as PBITestCaseRunHistory;
                    // A run with Id 0 or less, or a selection made while data is still loading,
                    // skips the report load. The filter reset below still happens.
                    if (testRepHistory != null && testRepHistory.Id > 0 && !this.BusyModel.IsStillLoadingData)
                    {
                        await LoadRunHistoryReport(testRepHistory);
                    }
                    this.ResultsSelectionAction("All");
                    if (this.SelectedRunHistory != null && this.SelectedRunHistory.Collection.Count() > 0)
                    {
                        // The first entry of the selected run becomes the current item, and the
                        // grid is moved to it as well.
                        this.PBI_selected = this.SelectedRunHistory.Collection[0];
                        Change_Grid_Selection(this.SelectedRunHistory.Collection[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);

            }
        }
        #endregion

        private async void OnRunHistorySelectionChangedAsync(object obj)
        {
            // The handler runs on the thread pool, so the caller returns without waiting for it.
            await System.Threading.Tasks.Task.Run(() => OnRunHistorySelectionChanged(obj));
        }


        private async void OnResultsSelectionChanged(object sender)
        {
            // The sender is ignored, and GetAll runs off the UI thread.
            await System.Threading.Tasks.Task.Run(() => GetAll());
        }
    }
}
