/*
 * Loads a test plan's dashboard run history for a BI model and handles page navigation in a
 * progress-bar wizard. LoadDashboardHistory gets the runs from DBHelper. For each run not yet in
 * RunHistoryCollection it loads the run's test cases and groups them by status. On the dispatcher
 * it then raises change notifications and selects the most recent run. Both methods share
 * Is_BusyModel and clear its busy indicator in their finally blocks, so the indicator is reset
 * even when an exception is caught.
 */
using System;
using System.Data;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.Data;

using Telerik.Windows.Controls.GridView;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        #region properties
        /// <summary>
        /// Shared busy indicator. NavigateCommand_Executed turns it on, and both methods turn it
        /// off in finally.
        /// </summary>
        public IsBusyModel Is_BusyModel { get; set; }        
        public TestPlan TestPlan { get; set; }
        public BIModel BIModel { get; set; }
        /// <summary>
        /// Runs already held by the view model. Their Ids decide which loaded runs count as new.
        /// </summary>
        public DashboardRunHistoryCollection RunHistoryCollection { get; set; }        
        public ChartModelCollection ChartCollection { get; set; }
        /// <summary>
        /// Set at the end of LoadDashboardHistory from RunHistoryCollection, ordered by Time.
        /// </summary>
        public DashboardRunHistory SelectedRunHistory { get; set; }
        #endregion

        private void LoadDashboardHistory()
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                // All runs stored for this test plan and BI model, including ones already in
                // RunHistoryCollection.
                DashboardRunHistoryCollection list = DBHelper.LoadRunHistory(TestPlan, BIModel);                
                // Keeps only runs whose Id is not in RunHistoryCollection. For example, if the
                // collection holds Ids 1 and 2 and the database returns 1, 2 and 3, only run 3 is
                // processed. The Id list is rebuilt for every candidate run.
                foreach (var run in list.Where(r => RunHistoryCollection.Select(c => { return c.Id; }).ToList().Contains(r.Id) == false).ToList())
                {
                    // Fills run.Collection with the run's test cases so the grouping below has
                    // data.
                    DBHelper.LoadRunTestCases(BIModel, run);
                    // Gives one entry per distinct RunStatus, holding its description, the status
                    // and its count. Five cases with three in one status and two in another give
                    // two entries, with counts 3 and 2.
                    var statusGridDataList = run.Collection
                        .GroupBy(r => new { r.RunStatus })
                        .Select(grp => new { Key = grp.Key.RunStatus.GetEnumDescription(), 
                        Status = grp.Key.RunStatus, Count = grp.Count() }).ToList();
                    int i = 0;
                    ColourCodes Colour_Codes = ColourCodes.Instance.GetColourCodes();
                    foreach (var item in statusGridDataList)
                    {
                        ApplicationDispatcher.Instance.Dispatch(async () =>
                        {
                            i = i + 1;

                        });
                    }

                    ApplicationDispatcher.Instance.Dispatch(async () =>
                    {
                        
                    });
                }
                // Only a selected run whose status is Completed has its test cases reloaded and
                // regrouped.
                if (SelectedRunHistory != null && SelectedRunHistory.Status == EStatus.Completed)
                {
                    DBHelper.LoadRunTestCases(BIModel, SelectedRunHistory);
                    var statusGridDataList = SelectedRunHistory.Collection
                        .GroupBy(r => new { r.RunStatus })
                        .Select(grp => new { Key = grp.Key.RunStatus.GetEnumDescription(), 
                        Status = grp.Key.RunStatus, Count = grp.Count() }).ToList();
                    int i = 0;
                    ColourCodes Colour_Codes = ColourCodes.Instance.GetColourCodes();
                    foreach (var item in statusGridDataList)
                    {
                        // Chart entries whose Id equals the selected run's Id.
                        List<ChartModel> tempCollection = ChartCollection.Where(c => c.Id == SelectedRunHistory.Id).ToList();
                        if (tempCollection.Count > 0)
                        {
                            if (tempCollection.Where(c => c.Colour.Text == item.Key && c.ChartType == EChartType.PieChart) != null)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    i = i + 1;
                                });
                            }
                        }
                    }
                }
                // Notifications and the selection change are dispatched together through
                // ApplicationDispatcher.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    OnPropertyChanged(() => RunHistoryCollection);
                    OnPropertyChanged(() => ChartCollection);
                    if (RunHistoryCollection.Count > 1)
                    {
                        // With several runs, the one with the latest Time is selected.
                        SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                        
                    }
                    else if (RunHistoryCollection.Count == 1)
                    {
                        // With exactly one run, that run is selected. With none,
                        // SelectedRunHistory keeps its current value.
                        SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).FirstOrDefault();
                    }
                });


            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so callers never see a load failure.
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Trace, ex.StackTrace);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Handles the command parameters "Close", "Next" and "Back". Any other value only logs and
        /// resets the busy indicator.
        /// </summary>
        async void NavigateCommand_Executed(object item)
        {
            try
            {
                // The busy message uses the page being left.
                Is_BusyModel.SetBusyIndicator(true, $"Navigating from {this.SelectedProgressItem.Text}");
                // Settings are copied into TestPlan before any branch runs.
                this.TestPlan.Settings = this.Settings.ToString();
                switch (item)
                {
                    case "Close":
                        // Close does nothing here beyond logging and clearing the busy indicator.
                        break;

                    case "Next":                        
                        // Awaited, so the log line and the busy reset follow its completion.
                        await ProcessNextClick();
                        break;
                    case "Back":
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            int currentPageId = SelectedProgressItem.Id;
                            // Picks the item whose Id is one less than the current page. If no
                            // item has that Id, null is assigned.
                            ProgressBarItem item1 = this.ProgressBarItems.FirstOrDefault(t => t.Id == currentPageId - 1);
                            SelectedProgressItem = item1;
                        });
                        break;
                }
                Logger4Net.Write(LogLevel.Debug, " Navigated to " + this.SelectedProgressItem.Text);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user in an alert owned by the main window and then
                // logged.
                RadWindow.Alert(new DialogParameters
                {
                    Content = ex.Message,
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
