/*
 * Part of a test plan view model. It loads historical run statistics into user and dashboard pick
 * lists and checks test plans against the current one by identifier or by name. It also runs the
 * plan's dashboards in parallel and stores each result, reloads or prunes run history and charts
 * after confirmation dialogs, stores group access mappings and builds the notification list.
 * Database work goes through DBHelper, DBManager and TreeModelData, and results land in the shared
 * DashboardsRunResultCollection, RunHistoryCollection and ChartCollection. Alerts are RadWindow
 * dialogs owned by the main window, and several are also logged at Info level.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Helper;
using Selvivik.CommonControls.Model.AccessControl;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {
        /// <summary>
        /// Fetches run data for the current TestPlan and BIModel and builds the pick lists from it.
        /// Only rows whose Model and Model.BIModel are both non-null count, and StatisticsUsers and
        /// AvailableUsers end up holding the same distinct user names.
        /// </summary>
        private void LoadStatistics()
        {

            var data = DBHelper.LoadTestPlanHistoricalRunData(TestPlan, BIModel);
            StatistcsRunModelCollection = data;

            StatisticsUsers = (from r in StatistcsRunModelCollection where r.Model !=null && r.Model.BIModel != null select r.Model.BIModel.ActualUserName).Distinct().ToList();
            
            // An empty user list leaves SelectedUser null.
            SelectedUser = StatisticsUsers.FirstOrDefault();

            AvailableDashboards = (from r in StatistcsRunModelCollection where r.Model != null && r.Model.BIModel != null select r.Model.PageName).Distinct().ToList();

            AvailableUsers = (from r in StatistcsRunModelCollection where r.Model != null && r.Model.BIModel != null select r.Model.BIModel.ActualUserName).Distinct().ToList();

            // The lambda only runs when AvailableDashboards has entries, which needs at least one
            // qualifying row, so the inner FirstOrDefault has a row to read. For example, rows
            // with pages A, B, A give the list [A, B] and select A, the page of the first
            // qualifying row.
            SelectedDashboard = AvailableDashboards .Where(a => a.Equals((from r in StatistcsRunModelCollection where r.Model != null && r.Model.BIModel != null select r).FirstOrDefault().Model.PageName)).FirstOrDefault();

            SelectedDashboardUser = AvailableUsers.Where(a => a.Equals((from r in StatistcsRunModelCollection where r.Model != null && r.Model.BIModel != null select r).FirstOrDefault().Model.BIModel.ActualUserName)).FirstOrDefault();

        }

        #region Private methods

        #region Save
        /// <summary>
        /// Shows and logs the _message field, so that field must be set before this is called.
        /// </summary>
        private void ShowMessageAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = _message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Info, _message);
        }
        #endregion
        #region Name Validations

        /// <summary>
        /// Matches on TestPlanId, while IsCurrentTestPlan below matches on Id, which is a different
        /// property.
        /// </summary>
        private bool TestPlanAlreadyExist(TestPlan p)
        {
            if (p.TestPlanId == this.TestPlan.TestPlanId)
                return true;
            return false;
        }


        private bool IsCurrentTestPlan(TestPlan s)
        {
            if (s.Id == this.TestPlan.Id)
                return true;
            return false;
        }

        /// <summary>
        /// The comparison ignores case and surrounding spaces, so " Sales " matches "SALES".
        /// </summary>
        private bool TestPlanAlreadyExistWithName(TestPlan s)
        {
            if (s.Name.ToUpper().Trim() == this.TestPlan.Name.ToUpper().Trim())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows the message stored under code 0xBIV375 without logging it;
        /// ShowAlreadyExistWithNameAlert shows the same code.
        /// </summary>
        private static void ShowAlreadyExistAlert()
        {
            String message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString();
            RadWindow.Alert(new DialogParameters
            {
                Content = message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }

        /// <summary>
        /// True only for a different plan (Id differs) with the same trimmed, upper-cased name, so
        /// the plan being edited never collides with itself.
        /// </summary>
        private bool OtherTestPlanExistsWithName(TestPlan s)
        {
            if (s.Id != this.TestPlan.Id && s.Name.ToUpper().Trim() == this.TestPlan.Name.ToUpper().Trim())
                return true;
            return false;
        }
        private static void ShowAlreadyExistWithNameAlert()
        {
            String message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString();
            RadWindow.Alert(new DialogParameters
            {
                Content = message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
        }
        #endregion
        #region Refresh History
        /// <summary>
        /// Compares against the Id of the current TestPlan's BIModel.
        /// </summary>
        private bool IsBISource(BIModel b)
        {
            if (b.Id == TestPlan.BIModel.Id)
                return true;
            return false;
        }

        /// <summary>
        /// Keys are upper-cased before comparing, so "PortalPath" and "portalpath" both match; the
        /// value getters return Value unchanged.
        /// </summary>
        private static bool IsPortalPathKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PORTALPATH";
        }

        private static object GetPortalPathValue(KeyVal k)
        {
            return k.Value;
        }

        private static bool IsPageKey(KeyVal k)
        {
            return k.Key.ToUpper() == "PAGE";
        }

        private static object GetPageValue(KeyVal k)
        {
            return k.Value;
        }

        #endregion
        #region Run
        /// <summary>
        /// Besides alerting and logging, this turns off the busy indicator so it does not stay on
        /// after the alert.
        /// </summary>
        private void ShowNoDashboardSelectedAlert()
        {
            String message =  string.Format(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV031").ToString());
            RadWindow.Alert(new DialogParameters
            {
                Content = message,
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Info, message);
            Is_BusyModel.SetBusyIndicator(false);
        }
        private static bool IsDashboardSelected(DashboardModel d)
        {
            return d.IsSelected;
        }
        /// <summary>
        /// Reads message 0xBIV330 twice: once for the dialog and once, as a string, for the log.
        /// </summary>
        private static void DoNotRunAlert()
        {
            RadWindow.Alert(new DialogParameters
            {
                Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330"),
                Header = "Alert",
                Owner = Application.Current.MainWindow
            });
            Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV330").ToString());
        }
        /// <summary>
        /// Passes a list snapshot of the current run results and returns the int produced by
        /// CreateTestPlanRun.
        /// </summary>
        private int SaveToRunHistory()
        {
            return DBHelper.CreateTestPlanRun(BIModel, TestPlan, DashboardsRunResultCollection.ToList());

        }
        /// <summary>
        /// Each dashboard result goes through RunDashboard, and the worker thread blocks until it
        /// finishes. The result is then inserted when its Id is 0 and updated otherwise.
        /// </summary>
        private void RunTestCases()
        {
            var _dashboardsCollection = DashboardsRunResultCollection;
            // A ParallelReports value of 0 is treated as 1, so dashboards then run one at a time;
            // a value of 4 lets four run at once.
            Parallel.ForEach(_dashboardsCollection, new ParallelOptions { MaxDegreeOfParallelism = Settings.ParallelReports == 0 ? 1 : Settings.ParallelReports }, run_item =>
            {
                var _dashboardRunResult = Task.Run(() => RunDashboard(run_item, Is_BusyModel)).GetAwaiter().GetResult();
                if (_dashboardRunResult.Id == 0)
                {
                    DBHelper.SaveResultToRunHistory(_dashboardRunResult, BIModel, TestPlan, Settings);
                }
                else
                {
                    DBHelper.UpdateTestCaseRun(_dashboardRunResult, BIModel, TestPlan);
                }
                // Finds the plan dashboard with the same Page so its refresh bar can be reset.
                var d1 = TestPlan.Dashboards.Where(d => d.Page == _dashboardRunResult.Model.Page).FirstOrDefault();
                if (d1 != null)
                {
                    d1.DetailsRefreshBarBusyContent = "Getting details from server...";
                    d1.DetailsRefreshBarIsBusy = false;
                }
                // Any() is true when at least one dashboard is unselected. In that case only the
                // matching dashboard's bar is switched off; the global busy indicator is cleared
                // only when every dashboard is selected.
                var isAllChecked = (from DashboardModel d in TestPlan.Dashboards where d.IsSelected == false select d).Any();
                if (isAllChecked)
                {
                    // d1 can be null at this point, so it is checked again.
                    if (d1 != null)
                    {
                        d1.DetailsRefreshBarIsBusy = false;
                    }
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(false); 
                }

            });
        }
        /// <summary>
        /// Loads all runs and keeps only those whose Id is not already in RunHistoryCollection, so
        /// repeated calls do not add duplicates. The new runs are ordered by Time, newest first,
        /// wrapped in a DashboardRunHistoryCollection and added.
        /// </summary>
        private void ViewRunHistoryDetails()
        {
            Logger4Net.Write(LogLevel.Trace, "Loading run history details.");
            Is_BusyModel.ChangeMessage("Loading run history details.. Please wait...");
            var allHistories = DBHelper.LoadRunHistory(TestPlan, BIModel);
            var allHistoriesList = (from r in allHistories where !(from c in RunHistoryCollection select c.Id).ToList().Contains(r.Id) select r).ToList();
            RunHistoryCollection.Add(new DashboardRunHistoryCollection(allHistoriesList.OrderByDescending(r => r.Time)));

            // Chart loading and selection run through ApplicationDispatcher, since they change
            // state bound to the UI.
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                LoadChartData();
                SelectedRunHistory = new DashboardRunHistory();
                // With more than one entry the latest Time wins, and with one entry that entry is
                // chosen. With none, the empty DashboardRunHistory stays selected and is still
                // passed to OnRunHistorySelectionChanged.
                if (RunHistoryCollection.Count > 1)
                {
                    SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).LastOrDefault();
                }
                else if (RunHistoryCollection.Count == 1)
                {
                    SelectedRunHistory = RunHistoryCollection.OrderBy(o => o.Time).FirstOrDefault();
                }
                OnRunHistorySelectionChanged(SelectedRunHistory);
            });

        }
        #endregion

        #region Cancel Task
        /// <summary>
        /// Acts only when the dialog returns true; a null or false result changes nothing. Runs are
        /// deleted from the database first, then the in-memory history and charts are cleared.
        /// </summary>
        private void ClearRunsCommand_Closed(object sender, WindowClosedEventArgs args)
        {
            if (args.DialogResult != null && args.DialogResult.Value)
            {
                DBHelper.RemoveAllTestPlanRuns(TestPlan, BIModel);
                RunHistoryCollection.Clear();
                Logger4Net.Write(LogLevel.Trace, "Cleared all runs.");
                ChartCollection.Clear();
            }
        }
        #endregion
        #region Delete
        /// <summary>
        /// Deletes the selected run on confirmation, then logs its name and time, removes charts
        /// with the same Id and drops it from the history.
        /// </summary>
        private void DeleteSelectedRun_Closed(object sender, WindowClosedEventArgs args)
        {
            if (args.DialogResult != null && args.DialogResult.Value)
            {
                DBHelper.RemoveSelectedTestPlanRun(SelectedRunHistory, BIModel);
                Logger4Net.Write(LogLevel.Trace, string.Format("{0} {1} removed.", SelectedRunHistory.TP_Name, SelectedRunHistory.Time.ToString()));
                // ToList takes a snapshot, so charts can be removed without enumerating the
                // collection being changed.
                var tempCharts = ChartCollection.Where(r => r.Id == SelectedRunHistory.Id).ToList();
                foreach (var c in tempCharts)
                {
                    ChartCollection.Remove(c);
                }
                RunHistoryCollection.Remove(SelectedRunHistory);
            }
        }
        #endregion
        #region Access Control
        private static bool IsGroupNotSelected(AccessGroupsModel g)
        {
            return !g.IsSelected;
        }

        /// <summary>
        /// Replaces the plan's group mappings: all existing mappings are deleted first and then
        /// only the selected groups are saved. Without the delete, groups that were deselected
        /// would keep their mapping.
        /// </summary>
        private void SaveGroupsSelection()
        {
            DBManager.DeleteTPGroupMapping(TestPlan);
            var selGroups = GroupsCollection.Where(g => g.IsSelected == true).ToList();
            DBManager.SaveTPGroupMapping(TestPlan, selGroups);
        }
        #endregion

        #region Notification
        /// <summary>
        /// Refreshes the shared user group data, then reapplies the group selection from it.
        /// </summary>
        private void RefreshUserGroups()
        {
            TreeModelData.Instance.RefreshUserGroups();
            SetGroupsSelection();
        }
        #endregion
        #region Editable Grid

        /// <summary>
        /// Delegates to SaveOrUpdateTcRuns.
        /// </summary>
        private void SaveTestCaseDetails()
        {
            SaveOrUpdateTcRuns();
        }

        /// <summary>
        /// Applies the same insert-when-Id-is-0, otherwise-update rule as RunTestCases to the
        /// current results, without running them.
        /// </summary>
        private void UpdateTestCasesDetails()
        {
            int saveInParallel = 0;
            // TryParse leaves 0 on failure, so a setting that does not parse or is not positive
            // results in one save at a time.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out saveInParallel);
            var r3 = this.DashboardsRunResultCollection;
            Parallel.ForEach(r3, new ParallelOptions { MaxDegreeOfParallelism = saveInParallel > 0 ? saveInParallel : 1 }, run_item =>
            {
                if (run_item.Id == 0)
                {
                    DBHelper.SaveResultToRunHistory(run_item, BIModel, TestPlan, Settings);
                }
                else
                {
                    DBHelper.UpdateTestCaseRun(run_item, BIModel, TestPlan);
                }
            });
        }
        #endregion
        #region Notification
        /// <summary>
        /// Builds a Notification for each record returned for the plan and wraps the list in a
        /// QueryableCollectionView stored in notify.
        /// </summary>
        private void GetNotifications()
        {
            var data = TreeModelData.Instance.GetNotificaitons(TestPlan);
            var notifications = new ObservableCollection<Notification>();
            foreach (var item in data)
            {
                new Notification();
                // Only the exact value "Y" maps to CompleteRun; any other value, including an
                // empty one, maps to FailedOnly.
                if (item.EMAIL_SUBSCRIPTION == "Y")
                {
                    notifications.Add(new Notification(item.NAME, item.EMAIL_ADDRESS, Notification.NotificationType.CompleteRun, item.ID, TestPlan));

                }
                else
                {
                    notifications.Add(new Notification(item.NAME, item.EMAIL_ADDRESS, Notification.NotificationType.FailedOnly, item.ID, TestPlan));
                }
            }
            this.notify = new QueryableCollectionView(notifications);
        }
        #endregion

        #endregion
    }
}
