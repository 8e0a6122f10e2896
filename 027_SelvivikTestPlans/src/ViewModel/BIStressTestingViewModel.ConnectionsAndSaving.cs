/*
 * Validates a test plan before a run and writes its dashboards and run settings to the database,
 * doing nothing on a server instance. CheckConnections runs Validate and turns off the busy
 * indicator if that fails. It then rejects the plan when its tree group already holds a child
 * named after the plan with "Diff" appended, and otherwise persists the run settings through
 * SaveRunSettings. SaveDashboardCollection inserts or updates each dashboard model in parallel,
 * collects success and failure flags, and logs a summary message unless IsNext is set. All user
 * messages and alerts go through the application dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls;
using Selvivik.CommonControls.Converter;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Selvivik.Controls.EdgeBrowser;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using System.Runtime.CompilerServices;
using Selvivik.Common.Security;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// Check whether the connections are valid
        /// </summary>
        /// <returns></returns>
        private async Task<bool> CheckConnections()
        {
            // Starting at false means the server case, a failed validation, a name clash and any
            // exception all return false; only the full path sets true.
            bool is_valid = false;
            try
            {
                // A server instance returns false at once, without validating or saving anything.
                if (GlobalSharedData.Instance.IsServer) return is_valid;
                is_valid = this.Validate();
                if (!is_valid)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            // The indicator is switched off only if it is still busy, and this
                            // runs on the UI thread through the dispatcher.
                            if (Is_BusyModel.IsBusy) Is_BusyModel.SetBusyIndicator(false);
                        });
                    }
                    return is_valid;
                }

                if (!GlobalSharedData.Instance.IsServer)
                {
                    // The group node is matched by plan id and the child by plan name; if no group
                    // matches, reading Children throws and the catch returns false.
                    var GroupNode = TreeModelData.Instance.TestPlanCollection.Where(k => k.TestPlanId == this.TestPlan.TestPlanId).FirstOrDefault();

                    var tstplannode = GroupNode.Children.Where(o => o.Name == this.TestPlan.Name).FirstOrDefault();

                    // Both branches apply the same rule: plan "Load1" is rejected when its group
                    // holds a child "Load1Diff", whether or not a "Load1" child exists. Message
                    // 0xBIV029 is then shown and logged.
                    if (tstplannode == null)
                    {
                        var exists = GroupNode.Children.Where(o => o.Name == this.TestPlan.Name + "Diff").FirstOrDefault();

                        if (exists != null)
                        {
                            is_valid = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Selvivik.Common.Controls.RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                            });
                            return is_valid;
                        }
                    }
                    else
                    {
                        var exists = GroupNode.Children.Where(o => o.Name == this.TestPlan.Name + "Diff").FirstOrDefault();
                        if (exists != null)
                        {
                            is_valid = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                Selvivik.Common.Controls.RadWindowConfirmation.Confirm(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                                Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV029").ToString());
                            });
                            return is_valid;
                        }
                    }
                }
                // SaveRunSettings contains no await, so it runs to completion before is_valid
                // becomes true.
                this.SaveRunSettings();
                is_valid = true;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the method returns false.
                Logger4Net.WriteException(ex);
            }
            return is_valid;
        }


        /// <summary>
        /// Saves new dashboards and updates existing ones in parallel.
        /// </summary>
        /// <param name="collection"></param>
        private async Task SaveDashboardCollection(List<Selvivik.CommonControls.Model.Stress.StressModel> collection)
        {
            if (GlobalSharedData.Instance.IsServer)
            {
                return;
            }

            // These flags are shared by all parallel iterations and are only ever set to true, so
            // a single save, update or failure is enough to set each one.
            bool save_status = false;
            bool update_status = false;
            bool failed_status = false;
            int parallelThreadCount = 0;
            // If the setting is missing its number or fails to parse, the count stays 0 and the
            // degree falls back to 1, giving sequential saves. A value of "4" allows up to four
            // models to be saved at once.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out parallelThreadCount);
            ParallelOptions parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = parallelThreadCount == 0 ? 1 : parallelThreadCount;
            System.Threading.Tasks.Parallel.ForEach(collection, parallelOptions, (model) =>
            {
                try
                {
                    // Id 0 marks a new dashboard that must be inserted and a positive Id an
                    // existing one to update. A negative Id matches neither branch and the model
                    // is left untouched.
                    if (model.Id == 0)
                    {
                        DBHelper.SaveDashboard(this.TestPlan, this.BIModel, model);
                        // Only inserts set IsSaved. Both inserts and updates clear IsDirty once
                        // the database call returns.
                        model.IsSaved = true;
                        model.IsDirty = false;
                        save_status = true;
                        Logger4Net.Write(LogLevel.Debug, $"{model.PageName} saved.");

                    }
                    else if (model.Id > 0)
                    {
                        update_status = true;
                        DBHelper.UpdateDashboard(this.TestPlan, this.BIModel, model);
                        model.IsDirty = false;
                        Logger4Net.Write(LogLevel.Debug, $"{model.PageName} updated.");
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one model does not stop the others. The exception is logged
                    // and its message shown in an alert on the UI thread, wrapped at 350 pixels.
                    failed_status = true;
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.WriteException(ex);
                        RadWindow.Alert(new DialogParameters
                        {
                            Content = new TextBlock
                            {
                                MaxWidth = 350,
                                TextWrapping = TextWrapping.Wrap,
                                Text = ex.Message.ToString()
                            },
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                }
            });

            // The summary message is logged only when IsNext is false. If both inserts and updates
            // happened, only the save message 0xBIV267 is logged.
            if (!IsNext)
            {
                if (save_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV267").ToString());
                    });
                }
                else if (update_status)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        Logger4Net.Write(LogLevel.Info, GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV268").ToString());
                    });
                }
            }
            // The unsaved flag is cleared only when every item was saved.
            if (!failed_status)
                this.TestPlan.Has_UnsavedData = false;
        }

        /// <summary>
        /// Save Run Settings
        /// </summary>
        private async Task SaveRunSettings()
        {
            // A server instance does not save settings.
            if (GlobalSharedData.Instance.IsServer) return;
            this.TestPlan.BIModel = this.BIModel;
            this.TestPlan.Settings = Settings.ToString();
            if (this.Settings.BIUserAccountCollection != null)
            {
                // Accounts A and B become "A:B". When the collection is null, the previous
                // Adv_Settings value is stored unchanged.
                Adv_Settings = string.Join(":", this.Settings.BIUserAccountCollection);
            }
            this.TestPlan.Adv_Settings = Adv_Settings;
            // The plan is stored with its settings (added when new); IsSettingsChecked is then
            // reset so the settings are checked again before the next run.
            EventsHandler.RaiseOnSave(this.TestPlan, new CommonEventArgs());
            // An Id of zero or below marks a plan not yet in the database, so it is inserted; any
            // other plan is updated.
            if (this.TestPlan.Id <= 0) TestPlanManager.SaveToDataBase(this.TestPlan); else TestPlanManager.UpdateToDatabase(this.TestPlan);
            IsSettingsChecked = false;
            Logger4Net.Write(LogLevel.Debug, "Run settings saved.");
        }
    }
}
