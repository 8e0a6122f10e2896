/*
 * Saves the test plan, moves between wizard steps with validation and saving, reacts to
 * run-history selection, and builds the statistics filter lists. OnSave runs SaveTestPlan on a
 * worker thread. Only when that returns true does it save settings, save groups (on step 1 when
 * not running as server) and raise a Properties menu change while From_properties is set. LoadData
 * validates according to the current step id and blocks navigation on failure. Otherwise it saves
 * the step's data, reloads the plan and reapplies its settings. Dialogs and UI validation are
 * dispatched only when the instance is not the server.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Dashboard;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Microsoft.Win32;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel : SchedulerViewModelBase, IDisposable
    {
        #region Save
        private async void OnSave(CommonEventArgs arg)
        {
            bool savePasswords = false;
            try
            {
                // The busy check comes first: a client is shown an alert and the save is dropped,
                // while a server returns silently.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() => ShowValidationAlert());
                    return;
                }

                if (GlobalSharedData.Instance.IsServer)
                    return;

                // The returned flag gates every later step, so a false result skips the settings
                // save, the group save and the navigation to Properties.
                savePasswords = await Task.Run(() => SaveTestPlan());

                if (savePasswords)
                {
                    await SaveTestPlanSettings();
                    if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                    {
                        await SaveTestPlanGroups();
                    }
                    // From_properties is true only while the menu event is raised, and the finally
                    // block clears it even after an exception.
                    From_properties = true;
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs { Tag = "Properties", Data = TestPlan });
                }
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
            finally
            {
                From_properties = false;
            }
        }

        #endregion Save

        #region LoadData

        private async Task LoadData(CommonEventArgs arg)
        {
            // IsNext stays true when step 1 fails validation or an exception is logged, and it is
            // cleared only on the step 2 failure path and on success.
            IsNext = true;
            try
            {
                SelectedProgressItem.Isinitialized = false;

                if (SelectedProgressItem.Id == 1)
                {
                    if (!Validate())
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                            ApplicationDispatcher.Instance.Dispatch(() => ShowValidationMessage());
                        Can_navigate = false;
                        return;
                    }
                }
                else if (SelectedProgressItem.Id == 2)
                {
                    // exit is set inside the dispatched validation, so on the server it stays
                    // false and loading continues without a dashboard check.
                    bool exit = false;
                    if (!GlobalSharedData.Instance.IsServer)
                        ApplicationDispatcher.Instance.Dispatch(() => exit = !ValidateDashboardSelection());

                    if (exit)
                    {
                        IsNext = false;
                        Can_navigate = false;
                        return;
                    }

                    if (!GlobalSharedData.Instance.IsServer)
                        await SaveDashboardCollection(DashboardCollection.ToList());
                }

                if (SelectedProgressItem.Id == 1 && !GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanGroups();
                }

                // IsDirty is read before the reload and decides whether LoadData(bool) works from
                // the existing data.
                bool useExisting = SelectedProgressItem.IsDirty;
                SetColumnToHide();
                await LoadData(useExisting);
                // The settings are applied after the reload so they come from the freshly loaded
                // TestPlan.
                Settings.LoadSettings(TestPlan.Settings);
                IsNext = false;
            }
            catch (Exception exception)
            {
                Logger4Net.WriteException(exception);
            }
        }



        #endregion LoadData

        /// <summary>
        /// An async void entry point for bindings that forwards to the awaitable version so the
        /// work can also be awaited elsewhere.
        /// </summary>
        [SuppressPropertyChangedWarnings]
        public async void OnRunHistorySelectionChanged(object obj)
        {
            await OnRunHistorySelectionChangedAsync(obj);
        }

        [SuppressPropertyChangedWarnings]
        public async Task OnRunHistorySelectionChangedAsync(object param)
        {
            try
            {
                // Parameters that are not a DashboardRunHistory are ignored entirely. A run with
                // Id 0 or less, or one selected while data is still loading, is not loaded, but
                // the results filter is still reset to "All".
                if (param != null && param is DashboardRunHistory)
                {

                    Selvivik.Common.Logging.Logger4Net.Write(LogLevel.Error, "Loading run history chart details for selected run.");
                    DashboardRunHistory Sel_runHistory = (DashboardRunHistory)param;

                    if (Sel_runHistory != null && Sel_runHistory.Id > 0)
                    {
                        if (!Is_BusyModel.IsStillLoadingData)
                            await LoadRunHistory(Sel_runHistory);
                    }

                    ResultsSelectionAction("All");
                }
            }
            catch (Exception exception)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
            }
        }

        private async Task LoadStatistics()
        {
            try
            {
                // Users, dashboards and connections are taken only from dashboard runs, with
                // duplicates removed, and the first user becomes the default.
                StatistcsRunModelCollection = DBHelper.LoadTestPlanHistoricalRunData(TestPlan, BIModel);
                StatisticsUsers = StatistcsRunModelCollection.Where(tr => tr.Is_dashboard == true).Select(tr => tr.Requested_by).Distinct().ToList();
                SelectedUser = StatisticsUsers.FirstOrDefault();
                AvailableDashboards = StatistcsRunModelCollection.Where(tr => tr.Is_dashboard == true).Select(tr => tr.Connection_B).Distinct().ToList();
                AvailableUsers = StatistcsRunModelCollection.Where(tr => tr.Is_dashboard == true).Select(tr => tr.Connection).Distinct().ToList();

                // The previous selections are matched again case-insensitively, so "Sales" becomes
                // "sales" when the list holds "sales". A selection that is no longer in the list
                // becomes null.
                SelectedDashboard = AvailableDashboards.Where(d => d.ToLower() == SelectedDashboard.ToLower()).FirstOrDefault();
                SelectedDashboardUser = AvailableUsers.Where(d => d.ToLower() == SelectedDashboardUser.ToLower()).FirstOrDefault();
            }
            catch (Exception exception)
            {
                Selvivik.Common.Logging.Logger4Net.WriteException(exception);
            }
        }
    }
}
