/*
 * Runs a dashboard regression test plan. Run checks preconditions in order (busy state, trial run
 * limit, dashboards present, valid settings, at least one selected) and stops at the first one
 * that fails. It then creates a run id, saves the plan and prepares cookies for BUSINESS_OBJECTS
 * connections. Next it builds one run record per selected dashboard, executes them off the UI
 * thread, saves the results and can send a notification email. The private and public wrappers
 * push OnRun, OnSave and the update methods onto thread-pool tasks and log exceptions instead of
 * rethrowing them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Utils;
using Selvivik.CommonControls;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;
using Selvivik.Common.Behaviors;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModelCopy : SchedulerViewModelBase
    {


        /// <summary>
        /// Because this is async void, callers cannot await it, and every exception must be caught
        /// inside it. The outer catch logs it, and the finally block resets button, timer and busy
        /// state on every exit, including the early validation returns.
        /// </summary>
        public async override void Run()
        {
            try
            {
                // Previous results are cleared before any check runs, so even a rejected run
                // leaves the result list empty.
                DashboardsRunResultCollection.Clear();
                // A busy model blocks the run only on a client, where it shows an alert. On the
                // server, execution falls through and continues.
                if (this.Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                }
                // The trial limit applies only to a client with no license key. Since the test is
                // runCount >= 10, ten recorded runs block the eleventh.
                if (!GlobalSharedData.Instance.IsServer && !TrialValidator.Instance.HasLicKey)
                {
                    int runCount = DBManager.GetTestPlanRunCount(this.TestPlan, this.BIModel);
                    if (runCount >= 10)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow,
                        });
                        Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV034").ToString());
                        return;
                    }
                }

                // A null or empty collection ends the run. The alert appears only on a client, but
                // the message is logged in both modes.
                if (this.DashboardCollection == null || DashboardCollection.Count == 0)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035").ToString());
                    return;
                }
                string ValidationErrorMessage = this.Settings.validateInputs();
                // A message that is empty or only whitespace after Trim counts as valid input.
                if (!string.IsNullOrEmpty(ValidationErrorMessage.Trim()))
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = ValidationErrorMessage,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    return;
                }

                // Only dashboards with IsSelected set are executed, and this list drives the
                // cookie setup and the run records below.
                List<DashboardModel> runningDashboardSet = this.DashboardCollection.Where(model => model.IsSelected == true).ToList();
                if (runningDashboardSet.Count == 0)
                {
                    // This alert goes through ApplicationDispatcher and, unlike the others, has no
                    // IsServer check.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV035"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    return;
                }
                // The Stop button is enabled and Run is disabled for the duration; the finally
                // block reverses both.
                this.IsStopEnable = true;
                this.IsRunEnable = false;
                Logger4Net.Write(LogLevel.Info, "Run started.");

                this.timer.Start();
                Logger4Net.Write(LogLevel.Info, "[dashboard] Timer started");
                Logger4Net.Write(LogLevel.Info, "Creating run id...");
                int currentRunId = 0;

                // The id is assigned to the captured local inside the pool task, and the await
                // makes sure it is set before it is logged and used in the run records.
                await System.Threading.Tasks.Task.Run(() => currentRunId = DBManager.GetDashboartTestPlanRunId());
                Logger4Net.Write(LogLevel.Info, String.Format("Created RunId: {0}", currentRunId));
                // The plan is saved before any dashboard runs.
                await SaveTestPlanData();

                this.Is_BusyModel.SetBusyIndicator(true, String.Format("Verifying cookie details..."));
                Logger4Net.Write(LogLevel.Info, String.Format("Verifying cookie details..."));
                // With DifferentEnvironment set, cookies are created only for the single BIModel
                // in Settings. Otherwise they are created for the distinct BI users of the
                // selected dashboards. In that branch the BUSINESS_OBJECTS check looks at this
                // view model's BIModel, not at each user's model.
                if (this.Settings.DifferentEnvironment)
                {
                    if (this.Settings.BIModel != null && this.Settings.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    {
                        List<BIModel> bIModels = new List<BIModel>();

                        bIModels.Add(this.Settings.BIModel);

                        await Selvivik.Entities.Cookie_Container.CreateUsersCookie(bIModels, this.Settings.TimeOut);
                    }
                }
                else
                {
                    List<BIModel> bIModels = GetDistinctBIUsers(runningDashboardSet);
                    if(this.BIModel != null && this.BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                        await Selvivik.Entities.Cookie_Container.CreateUsersCookie(bIModels, this.Settings.TimeOut);
                }

                // Each record carries the run id, the dashboard id, NotStarted status and a cookie
                // container. The container comes from the same source as the cookie branch above:
                // the Settings BIModel in a different environment, otherwise the dashboard's own
                // BIModel.
                DashboardsRunModelCollection run_Notify_Collection = new DashboardsRunModelCollection();
                foreach (var RunningDashboard in runningDashboardSet)
                {

                    // If one dashboard fails here, the exception is logged and that dashboard is
                    // left out of the run collection while the rest continue.
                    try
                    {
                        RunningDashboard.Settings = this.Settings;
                        RunningDashboard.BIModel_Two = RunningDashboard.BIModel;
                        DashboardsRunModel dashboardRunModel = new DashboardsRunModel() { TestplanRunId = currentRunId, TestCaseId = RunningDashboard.Id, RunStatus = EStatus.NotStarted, Model = RunningDashboard };

                        if (this.Settings.DifferentEnvironment)
                        {
                            dashboardRunModel.Container = this.Settings.BIModel.Cookie;
                        }
                        else
                        {
                            dashboardRunModel.Container = RunningDashboard.BIModel.Cookie;
                        }
                        run_Notify_Collection.Add(dashboardRunModel);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                this.Is_BusyModel.ChangeMessage(String.Format("Started Running Dashboards"));
                Logger4Net.Write(LogLevel.Info, String.Format("Started Running Dashboards"));
                // The collection is assigned before RunDashboards starts, so the new records are
                // in place when execution begins.
                this.DashboardsRunResultCollection = run_Notify_Collection;
                // Task.Run unwraps the Task returned by the lambda, so this await lasts until
                // OnRun has finished. RunDashboards swallows OnRun failures, so saving still
                // follows.
                await System.Threading.Tasks.Task.Run(() => RunDashboards());
                // A save failure shows 0xBIV036 on a client and is logged, but it does not end the
                // run, so the notification step still runs.
                try
                {
                    this.Is_BusyModel.SetBusyIndicator(true, String.Format("Saving run details...."));
                    Logger4Net.Write(LogLevel.Info, String.Format("Saving run details...."));
                    // The current settings are serialized into the plan so they are stored with
                    // this run.
                    TestPlan.Settings = Settings.ToString();
                    // SaveRun logs OnSave exceptions itself. The catch below therefore sees only
                    // failures from the lines around this call.
                    await System.Threading.Tasks.Task.Run(() => SaveRun(currentRunId));
                    Logger4Net.Write(LogLevel.Info, String.Format("{0} updated. runId:{1}", this.TestPlan.Name, currentRunId));
                    Logger4Net.Write(LogLevel.Info, String.Format("[dashboard] Final Save {0} runId : {1}", this.TestPlan.Name, currentRunId));
                }
                catch (Exception ex)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036"),
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    }
                    Logger4Net.Write(LogLevel.Error, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString());
                    Logger4Net.WriteException(ex);

                }
                // The email is built from the same result collection after the save attempt,
                // whether or not that save succeeded.
                if (this.Settings.NotifyEmail)
                {
                    this.Is_BusyModel.SetBusyIndicator(true, String.Format("Sending notification email...."));
                    Logger4Net.Write(LogLevel.Info, String.Format("Sending notification email...."));
                    Logger4Net.Write(LogLevel.Info, String.Format("[dashboard] Notify mail", this.TestPlan.Name, currentRunId));
                    this.CreateAndSendNotificationData(this.DashboardsRunResultCollection);
                }
            }
            catch (Exception ex)
            {
                // An unexpected exception anywhere above is only logged, with no alert. The
                // finally block still restores the UI state.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on every exit from the try, including the validation returns that
                // happen before the timer has started.
                this.IsStopEnable = false;
                this.IsRunEnable = true;
                this.timer.Stop();
                Logger4Net.Write(LogLevel.Info, "[dashboard] Timer stopped");
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }
        /// <summary>
        /// Runs OnRun on another pool task and logs any exception without rethrowing it, so the
        /// caller's await always completes normally.
        /// </summary>
        private async Task RunDashboards()
        {
            try
            {
                await System.Threading.Tasks.Task.Run(() => OnRun());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Runs OnSave with the run id on a pool task. Exceptions are logged and swallowed, so Run
        /// continues to the notification step.
        /// </summary>
        private async Task SaveRun(int id)
        {
            try
            {
                await System.Threading.Tasks.Task.Run(() => { OnSave(id); });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Fire-and-forget update that runs only on a client; on the server it returns at once.
        /// Exceptions from OnUpdateRun are logged on the pool task.
        /// </summary>
        public async void UpdateRun()
        {
            if (GlobalSharedData.Instance.IsServer) return;
            try
            {
                await System.Threading.Tasks.Task.Run(() => OnUpdateRun());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same client-only, fire-and-forget pattern as UpdateRun, but it delegates to
        /// onUpdateCurrentrun.
        /// </summary>
        public async void UpdateCurrentRun()
        {
            if (GlobalSharedData.Instance.IsServer) return;
            try
            {
                await System.Threading.Tasks.Task.Run(() => onUpdateCurrentrun());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        /// <summary>
        /// Same pattern as UpdateCurrentRun, delegating to onUpdateCurrentrun_Preview.
        /// </summary>
        public async void UpdateCurrentRun_Preview()
        {
            if (GlobalSharedData.Instance.IsServer) return;
            try
            {
                await System.Threading.Tasks.Task.Run(() => onUpdateCurrentrun_Preview());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Saves the test plan first so the event reports saved data. It then raises the
        /// notify-save event with the Notify value as Tag and the plan attached. A failure in
        /// either step is logged twice: once as an exception and once at Fatal level with its
        /// message.
        /// </summary>
        async void OnNotifySave(object model)
        {
            try
            {
                await this.SaveTestPlanData();
                CommonEventArgs notifyArgs = new CommonEventArgs();
                notifyArgs.Tag = this.Notify;
                notifyArgs.Plan = this.TestPlan;
                EventsHandler.RaiseOnNotifySave(this, notifyArgs);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Fatal, ex.Message.ToString());
            }        
        }
    }
}
