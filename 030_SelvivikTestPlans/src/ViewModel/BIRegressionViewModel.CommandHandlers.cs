/*
 * Handles the commands of a stepped test plan screen. Step moves look up an entry in TestPlanSteps
 * by Id and assign it to SelectedProgressItem; when no step matches, the selection is left
 * unchanged. Dashboard handlers fill, reload and drop entries of DashboardCollection, reading and
 * deleting through DBHelper, while collection changes go through ApplicationDispatcher.
 * Is_BusyModel is the shared busy indicator: loaders set it before working and clear it inside the
 * dispatched callback or a finally block. Failures and refusals show a RadWindow alert whose text
 * comes from a message code, and most handlers log the same text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Selvivik.Common.Behaviors;
using Telerik.Windows.Controls;
using Selvivik.Lib;
using Selvivik.Common.Logging;
using Selvivik.TestPlans.Data;
using Selvivik.Entities;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Helper;
using Selvivik.Common.Controls;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        /// <summary>
        /// Moves one step back by Id arithmetic, so it relies on step Ids being consecutive. On
        /// step 1 it looks for Id 0, finds none and keeps the current step.
        /// </summary>
        private void OnSetPreviousCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id - 1).FirstOrDefault();
            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        private static bool CanSaveDashboardCollection(DashboardModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Reloads every time, unlike OnLoadDashboardsCommandExecuted, which skips loading when
        /// dashboards are already present. The database read runs on the calling thread. Only the
        /// assignment, clearing the busy indicator and the change notification are sent through the
        /// dispatcher.
        /// </summary>
        private void OnLoadPageDetailsCommandExecuted()
        {
            Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
            var collection = DBHelper.LoadDashboards(TestPlan, BIModel);
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                DashboardCollection = collection;
                Is_BusyModel.SetBusyIndicator(false);
                OnPropertyChanged(() => DashboardCollection);
            });
        }

        private static bool IsDashboardSelectedForSave(DashboardModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Passes only the checked dashboards, collected into a new list at the moment the command
        /// runs.
        /// </summary>
        private System.Threading.Tasks.Task OnSaveDashboardCollectionCommandExecuted()
        {
            return this.SaveDashboardCollection(DashboardCollection.Where(r => r.IsSelected).ToList());
        }

        /// <summary>
        /// Shows and logs message 0xBIV263, clears the busy indicator and sets both IsNext and
        /// Can_navigate to false. OnErrorNavigateCommandExecuted clears only IsNext.
        /// </summary>
        private void OnStopCommandExecuted()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263"), Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
            Is_BusyModel.SetBusyIndicator(false);
            IsNext = false;
            Can_navigate = false;
            return;
        }

        private static bool IsDashboardSelected(DashboardModel d)
        {
            return d.IsSelected;
        }

        /// <summary>
        /// Only shows the alert; nothing is logged and no state changes.
        /// </summary>
        private static void OnCancelCommandExecuted()
        {
            RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331"), Header = "Alert", Owner = Application.Current.MainWindow });
            return;    
        }

        /// <summary>
        /// A dashboard can run only if it is checked and its Access is neither NoAccess nor Error;
        /// any other status passes.
        /// </summary>
        private static bool CanRunDashboard(DashboardModel r)
        {
            return r.Access != EStatus.NoAccess && r.Access != EStatus.Error && r.IsSelected;
        }

        /// <summary>
        /// Jumps straight to step 3 rather than moving relative to the current step. The next
        /// handlers do the same for the fixed Ids 3, 4, 5 and 2.
        /// </summary>
        private void OnNavigateCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == 3).FirstOrDefault();

            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        private void OnNavigateNextCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == 3).FirstOrDefault();

            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        private void OnNavigatePreviousCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == 4).FirstOrDefault();

            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        private void OnStayCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == 5).FirstOrDefault();

            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        /// <summary>
        /// Settings are saved on every call. Groups are saved as well, but only on step 1 and only
        /// when GlobalSharedData reports that this is not the server.
        /// </summary>
        private void OnSaveCommandExecuted()
        {
            SaveTestPlanSettings();

            if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
            {
                SaveTestPlanGroups();
            }
        }

        private void OnNextCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == 2).FirstOrDefault();
            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        /// <summary>
        /// Loads only for a saved plan (Id greater than 0) and only when the collection is empty. A
        /// plan with Id 0 or an already filled list leaves everything untouched, including the busy
        /// indicator.
        /// </summary>
        private void OnLoadDashboardsCommandExecuted()
        {
            if (TestPlan.Id > 0 && DashboardCollection.Count <= 0)
            {
                Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");
                var collection = DBHelper.LoadDashboards(TestPlan, BIModel);

                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    DashboardCollection = collection;
                    Is_BusyModel.SetBusyIndicator(false);
                    OnPropertyChanged(() => DashboardCollection);
                });
            }
        }

        /// <summary>
        /// Alerts and logs whatever text is currently held in _message, then clears only IsNext,
        /// leaving Can_navigate as it is.
        /// </summary>
        private void OnErrorNavigateCommandExecuted()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = _message, Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, _message);
            IsNext = false;
        }

        /// <summary>
        /// Matches the step with Id 1, the same step on which OnSaveCommandExecuted also saves
        /// groups.
        /// </summary>
        private static bool IsFirstStep(ProgressBarItem s)
        {
            return s.Id == 1;
        }

        /// <summary>
        /// Shows message 0xBIV273 without logging it.
        /// </summary>
        private static void ShowValidationAlert()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"), Header = "Alert", Owner = Application.Current.MainWindow });
        }

        /// <summary>
        /// Leaves the can-execute decision for saving entirely to SaveAction.
        /// </summary>
        private bool CanExecuteSave()
        {
            return SaveAction();
        }

        /// <summary>
        /// Alerts and logs 0xBIV263 like the stop handler, but changes no state.
        /// </summary>
        private static void OnErrorCommandExecuted()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263"), Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV263").ToString());
        }

        private static bool CanDropDashboard(DashboardModel d)
        {
            return d.IsSelected;
        }

        /// <summary>
        /// Alerts and logs 0xBIV331, whereas OnCancelCommandExecuted shows the same message without
        /// logging.
        /// </summary>
        static void AlertNoDashboardSelected()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331"), Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV331").ToString());
        }

        /// <summary>
        /// Moves one step forward by Id + 1. On the last step no item matches, so the selection
        /// stays. OnContinueCommandExecuted below behaves the same way.
        /// </summary>
        private void OnMoveNextCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        private void OnContinueCommandExecuted()
        {
            var progressItem = TestPlanSteps.Where(s => s.Id == SelectedProgressItem.Id + 1).FirstOrDefault();
            if (progressItem != null)
            {
                SelectedProgressItem = progressItem;
            }
        }

        /// <summary>
        /// The run-model predicates require both Model and Model.BIModel to be non-null. The paired
        /// selectors dereference those without checking, so they are meant to follow the predicate
        /// as a filter.
        /// </summary>
        private static bool HasBIModel(DashboardsRunModel r)
        {
            return r.Model != null && r.Model.BIModel != null;
        }

        private static string GetActualUserName(DashboardsRunModel s)
        {
            return s.Model.BIModel.ActualUserName;
        }

        private static bool HasBIModelForPageName(DashboardsRunModel r)
        {
            return r.Model != null && r.Model.BIModel != null;
        }

        private static string GetPageName(DashboardsRunModel s)
        {
            return s.Model.PageName;
        }

        private static bool HasBIModelForUserName(DashboardsRunModel r)
        {
            return r.Model != null && r.Model.BIModel != null;
        }

        private static string GetRunUserName(DashboardsRunModel s)
        {
            return s.Model.BIModel.ActualUserName;
        }

        /// <summary>
        /// Compares the string with the page name of the first run in StatistcsRunModelCollection
        /// that has both Model and BIModel. The search runs again on every call, and the comparison
        /// is ordinal and case-sensitive.
        /// </summary>
        private bool IsFirstRunPageName(string a)
        {
            return a.Equals(StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null).FirstOrDefault().Model.PageName);
        }

        /// <summary>
        /// Same lookup as above, but compares against that run's ActualUserName.
        /// </summary>
        private bool IsFirstRunUserName(string a)
        {
            return a.Equals(StatistcsRunModelCollection.Where(r => r.Model != null && r.Model.BIModel != null).FirstOrDefault().Model.BIModel.ActualUserName);
        }

        /// <summary>
        /// True when no entry in RunHistoryCollection shares this Id. The Id list is rebuilt on
        /// each call, so checking n items against m entries costs n × m.
        /// </summary>
        private bool IsNewRunHistory(DashboardRunHistory r)
        {
            return !RunHistoryCollection.Select(c => c.Id).ToList().Contains(r.Id);
        }

        private static DateTime GetRunHistoryTime(DashboardRunHistory o)
        {
            return o.Time;
        }

        /// <summary>
        /// Both Mapping and Name must equal those of TestPlan.BIModel; a match on only one of them
        /// gives false.
        /// </summary>
        private bool IsSameBIModel(BIModel c)
        {
            return c.Mapping == TestPlan.BIModel.Mapping && c.Name == TestPlan.BIModel.Name;
        }

        private void OnHideBusyCommandExecuted()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Drops every checked dashboard after confirmation. An empty selection alerts and logs
        /// 0xBIV028 and returns. The finally block still clears the busy indicator, including on
        /// that early return and when the user declines.
        /// </summary>
        void OnDropDashboardCommandExecuted()
        {           
            try
            {
                var testcases = DashboardCollection.Where(r => r.IsSelected).ToList();
                if (testcases == null || testcases.Count == 0)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content =GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028"), Header = "Alert", Owner = Application.Current.MainWindow });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
                        Is_BusyModel.SetBusyIndicator(false);
                        return;
                    });
                    return;
                }

                // isConfirmed is set inside the dispatched callback and read right after it. If
                // the user declines, the busy indicator is cleared and the collection is left
                // untouched.
                bool isConfirmed = false;
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    isConfirmed = RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                    return;
                });

                if(isConfirmed== false)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    return;
                }
                // The worker count comes from the SaveRecordsInParallel setting. For example, "4"
                // allows up to four drops at once. A value of "0", or text that doesn't parse such
                // as "abc", leaves val at 0, which gives one worker.
                int val = 0;
                int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out val);
                var po = new ParallelOptions();
                po.MaxDegreeOfParallelism = val == 0 ? 1 : val;

                // The body may run on worker threads, so each page is removed from the bound
                // collection through the dispatcher. It is then deleted in the database by its Id
                // with BIModel and logged.
                Parallel.ForEach(testcases, po, page =>
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        DashboardCollection.Remove(page);
                    });
                    DBHelper.DropDashboard(page.Id, BIModel);
                    Logger4Net.Write(LogLevel.Info, page.PageName + " removed ");
                });
                // Raises a single notification after all workers finish, since Parallel.ForEach
                // returns only then.
                OnPropertyChanged(() => DashboardCollection);
            }
            catch
            {
                // An exception from any worker reaches this catch, wrapped by Parallel.ForEach in
                // an AggregateException. Pages already dropped stay dropped, and alert 0xBIV045 is
                // shown and logged.
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045"), Header = "Alert", Owner = Application.Current.MainWindow });
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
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

        private static bool CanSelectTestcase(DashboardModel r)
        {
            return r.IsSelected;
        }

        /// <summary>
        /// Shows and logs the same 0xBIV028 message the drop handler uses for an empty selection,
        /// then clears the busy indicator.
        /// </summary>
        private void OnSelectCurrentCommandExecuted()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028"), Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV028").ToString());
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Single-page form of the drop loop body. Only the collection removal is dispatched; the
        /// database delete and the log entry run on the calling thread.
        /// </summary>
        private void OnDropDashboardCommandExecuted(DashboardModel page)
        {
            ApplicationDispatcher.Instance.Dispatch(() =>
            {
                DashboardCollection.Remove(page);
            });
            DBHelper.DropDashboard(page.Id, BIModel);
            Logger4Net.Write(LogLevel.Info, page.PageName + " removed ");
        }

        private static void OnDropDashboardErrorCommandExecuted()
        {
            Telerik.Windows.Controls.RadWindow.Alert(new DialogParameters { Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045"), Header = "Alert", Owner = Application.Current.MainWindow });
            Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV045").ToString());
        }

        private void OnDropDashboardFinallyCommandExecuted()
        {
            Is_BusyModel.SetBusyIndicator(false);
        }

        /// <summary>
        /// Turns the busy indicator on with "Processing ...". It stays on until a handler such as
        /// OnDropDashboardFinallyCommandExecuted or OnHideBusyCommandExecuted clears it.
        /// </summary>
        private void On_PreProcess_DropDashboardCommandExecuted()
        {
            Is_BusyModel.SetBusyIndicator(true, "Processing ...");
        }

        /// <summary>
        /// The key is read through dynamic, so ToUpper binds at run time. Upper-casing first makes
        /// keys such as "portalPath" or "PortalPath" match as well.
        /// </summary>
        private static bool IsPortalPathKey(KeyVal k)
        {
            return ((dynamic)k.Key).ToUpper() == "PORTALPATH";
        }

        /// <summary>
        /// Returns the value as a plain object, without conversion.
        /// </summary>
        private static object GetKeyValue(KeyVal k)
        {
            return k.Value;
        }

    }
}
