/*
 * Carries one data-compare run through its lifecycle and records the outcome on the run model
 * passed in. If IsStopEnable is false the run is marked Cancelled; otherwise the busy indicator
 * and busy-cursor event are raised, settings are attached, and RunTestCase is awaited. Failures
 * become an Error status with the message logged.
 */
using Selvivik.CommonControls;
using Selvivik.CommonControls.Model;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Converters;
using Selvivik.Common.Data;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Private Methods

        #endregion Private Methods

        #region send Results To Report

        /// <summary>
        /// Returns the same runModel instance it received, after updating its fields.
        /// </summary>
        private async Task<DataCompareRunModel> RunAsync(DataCompareRunModel runModel)
        {
            ConfigurationHelper.SetCultureSettings();
            try
            {
                //checks whether the run should be processed or not
                if (!IsStopEnable)
                {
                    // Execution is skipped entirely here, but run_completed is still set by the
                    // finally block.
                    runModel.RunStatus = EStatus.Cancelled;
                }
                else
                {
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    TestPlan plan = Test_Plan;
                    var busyArgs = new CommonEventArgs { Data = Test_Plan, IsBusy = true };
                    EventsHandler.RaiseOnBusyCursorChanged(plan, busyArgs);

                    ConfigurationHelper.SetCultureSettings();
                    runModel.Model.Settings = Settings;

                    // Execute the selected test plans
                    runModel.StartTime = DateTime.Now;
                    runModel.RunStatus = EStatus.Started;
                    // Awaited inside the try, so exceptions thrown by RunTestCase reach the catch
                    // below.
                    await RunTestCase(runModel);
                }
            }
            catch (Exception ex)
            {
                runModel.RunStatus = EStatus.Error;
                // The += keeps any message already on the model and adds this one after it.
                runModel.Message += ex.Message;
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Set whether the run was cancelled, finished or failed.
                runModel.run_completed = true;
            }
            return runModel;
        }

        #endregion send Results To Report
    }
}
