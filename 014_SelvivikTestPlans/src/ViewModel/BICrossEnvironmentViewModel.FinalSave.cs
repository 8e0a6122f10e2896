/*
 * Saves a test plan run: the run record with its settings, run list and ALM status fields, then
 * the test-case run log mapping, plus the plan's access-group mapping. DoFinalSaveAsync and
 * OnSaveAsync do the same writes and share one error path, which shows an alert only outside
 * server mode and always logs. They differ in which thread runs the run update and in whether the
 * busy indicator and the timer are touched. Both end by calling SaveOrUpdateTcRuns, which starts
 * its own background write.
 */
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Lib;
using Selvivik.Entities;
using System.Collections.Generic;
using System.Windows;
using Telerik.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using System;
using Selvivik.Data;
using Selvivik.TestPlans.Data;
using Selvivik.Common.Behaviors;
using System.Data;
using Selvivik.ArchitectedInterfaces;
using System.Linq;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;
    using RunStatus = Selvivik.ArchitectedInterfaces.RunStatus;

    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// The busy indicator covers the whole save, and the finally block clears it after success
        /// or failure.
        /// </summary>
        async Task DoFinalSaveAsync(int RunId)
        {
            Action act = null;
            try
            {
                this.Is_BusyModel.SetBusyIndicator(true, "Saving ...");
                // Settings are serialized before the task starts, so the database write sees the
                // current values.
                this.TestPlan.Settings = this.Settings.ToString();
                await Task.Run(act = () =>
                {
                    // ToList hands the write a new list built from RunCollection at this moment.
                    DBHelper.UpdateTestPlanRun(this.BIConnectionOne, this.TestPlan, RunCollection.ToList(), RunId, this.alm_status, this.alm_message, this.alm_run_Id);
                    Logger4Net.Write(LogLevel.Info, string.Format("{0} updated. runId:{1}", this.TestPlan.Name, RunId));
                    // The timer stops only after the run update succeeds; if the update throws,
                    // the catch runs with the timer still going.
                    this.timer.Stop();
                    this.SaveOrUpdateTcRuns();
                });
                Logger4Net.Write(LogLevel.Info, string.Format("[catalog] Final Save {0} runId : {1}", this.TestPlan.Name, RunId));
            }
            catch (Exception ex)
            {
                // In server mode no dialog is raised, and the failure is only logged.
                if (GlobalSharedData.Instance.IsServer == false)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow,
                    });
                }
                Logger4Net.Write(LogLevel.Error, (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()));
                Logger4Net.WriteException(ex);
                return;
            }
            finally
            {
                this.Is_BusyModel.SetBusyIndicator(false);
            }
        }

        /// <summary>
        /// Deletes every existing group mapping and then saves only the selected groups, so
        /// deselected groups drop out. It runs only on a client, and failures are logged and not
        /// rethrown.
        /// </summary>
        async Task SaveAccessGroups()
        {
            if (GlobalSharedData.Instance.IsServer == false)
            {
                try
                {
                    DBManager.DeleteTPGroupMapping(this.TestPlan);
                    List<AccessGroupsModel> groupsMapping = this.GroupsCollection.Where(g => g.IsSelected).ToList();
                    DBManager.SaveTPGroupMapping(this.TestPlan, groupsMapping);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// The run update runs on the calling thread here, with no busy indicator and no timer
        /// stop. Only the test-case log write goes to a task.
        /// </summary>
        protected async Task OnSaveAsync(int RunId)
        {
            try
            {
                this.TestPlan.Settings = this.Settings.ToString();
                DBHelper.UpdateTestPlanRun(this.BIConnectionOne, this.TestPlan, RunCollection.ToList(), RunId, this.alm_status, this.alm_message, this.alm_run_Id);
                Logger4Net.Write(LogLevel.Info, string.Format("{0} updated. runId:{1}", this.TestPlan.Name, RunId));

                // SaveOrUpdateTcRuns returns void, so this task completes once that method reaches
                // its own await, while the log-file write may still be running.
                await Task.Run(() =>
                {
                    this.SaveOrUpdateTcRuns();
                });
                Logger4Net.Write(LogLevel.Info, string.Format("[catalog] Final Save {0} runId : {1}", this.TestPlan.Name, RunId));
            }
            catch (Exception ex)
            {
                if (GlobalSharedData.Instance.IsServer == false)
                {
                    RadWindow.Alert(new DialogParameters()
                    {
                        Content = new System.Windows.Controls.TextBlock
                        {
                            MaxWidth = 350,
                            TextWrapping = System.Windows.TextWrapping.Wrap,
                            Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()
                        },
                        Header = "Alert",
                        Owner = Application.Current.MainWindow,
                    });
                }
                Logger4Net.Write(LogLevel.Error, (GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV036").ToString()));
                Logger4Net.WriteException(ex);

                return;
            }

        }
        /// <summary>
        /// Because this method is async void, its exceptions cannot reach the callers' catch
        /// blocks, so they are caught and logged here.
        /// </summary>
        private async void SaveOrUpdateTcRuns()
        {
            try
            {
                await Task.Run(() =>
                {
                    DBHelper.UpdateTestPlanRunLogFile(this.TestPlan, alm_message, tc_run_mapping);
                });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

    }
}
