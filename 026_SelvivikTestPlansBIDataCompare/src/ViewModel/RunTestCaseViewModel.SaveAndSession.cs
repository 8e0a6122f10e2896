/*
 * Saves the test plan being run, checks BI tool sessions, and starts the run of one data-compare
 * item, while raising busy-cursor events and updating the shared busy indicator. A save action
 * goes through SaveActionExecuted, which sets the busy state, awaits SaveTestPlanData and clears
 * the busy state in its finally block. SaveTestPlanData writes the current Settings into the test
 * plan. It chooses add or update by looking for the plan among its parent's children in the shared
 * tree, then raises a save event and writes to the database. CreateSession picks the service
 * context for the given BI software and returns the result of its session check.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class RunTestCaseViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Event handler for the save action; any exception from saving is logged here and not
        /// rethrown.
        /// </summary>
        private async void SaveActionExecuted(object sender, EventArgs e)
        {
            try
            {
                // Server instances never save; the finally block still runs on this return, so the
                // busy indicator and busy-cursor event are reset.
                if (GlobalSharedData.Instance.IsServer)
                    return;

                Logger4Net.Write(LogLevel.Debug, "Save test plan details on save action.");
                Is_BusyModel.SetBusyIndicator(true, "Saving test plan details on save action.. Please wait...");
                var tpl = Test_Plan;
                CommonEventArgs commonEventArgs = new CommonEventArgs()
                {
                    Data = Test_Plan,
                    IsBusy = true
                };
                EventsHandler.RaiseOnBusyCursorChanged(tpl, commonEventArgs);
                await SaveTestPlanData();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }

        private async Task SaveTestPlanData()
        {
            // Cleared first so that if any step below throws, the mapping stays marked unsaved and
            // the exception reaches the caller's catch.
            CurrentStep_Mapping.IsSaved = false;
            if (Test_Plan != null && !GlobalSharedData.Instance.IsServer)
            {
                Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
                // Settings go both into the step parameters and, serialized with ToString, into
                // the test plan.
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                Test_Plan.Settings = Settings.ToString();
                Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");

                //Select the test plan action
                TestPlanActionDetails details = new TestPlanActionDetails()
                {
                    TPAction = TestPlanAction.None,
                    TestPlan = Test_Plan
                };

                //Get parent test plan
                var parentTP = TreeModelData.Instance.TestPlanCollection.Where(p => p.ID == Test_Plan.ParentID).FirstOrDefault();
                // A plan not yet among its parent's children in the tree is treated as new (Add);
                // otherwise it is an Update. The save event carries the chosen action before the
                // database write.
                var exsitingTP = parentTP.Children.Where(p => p.ID == Test_Plan.ID).FirstOrDefault();
                if (exsitingTP == null)
                {
                    details.TPAction = TestPlanAction.Add;
                    //Save the test plan
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = details });
                    TestPlanManager.SaveToDataBase(Test_Plan);
                }
                else
                {
                    details.TPAction = TestPlanAction.Update;
                    //Save the test plan
                    EventsHandler.RaiseOnSave(Test_Plan, new CommonEventArgs() { Data = details });
                    TestPlanManager.UpdateToDatabase(Test_Plan);
                }

                CurrentStep_Mapping.IsSaved = true;
                Is_BusyModel.ChangeMessage("Saved test plan data..");
                // Settings are reloaded from the string that was just stored, so the in-memory
                // settings match what was saved.
                Settings.LoadSettings(Test_Plan.Settings.ToString());
                CurrentStep_Mapping.Parameters.SetParameterValue(ConstantNames.TestPlan, Test_Plan);
            }
        }


        /// <summary>
        /// Returns the chosen tool's session check result; for a BI type not listed in the switch,
        /// the initial true is returned unchanged.
        /// </summary>
        private async Task<bool> CreateSession(BISoftware biConnectionType, List<BIModel> connectionUsers)
        {
            bool relogin = true;
            switch (biConnectionType)
            {
                case BISoftware.BUSINESS_OBJECTS:
                    relogin = await SAPBOServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.COGNOS:
                    relogin = await CognosServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.TABLEAU:
                    relogin = await TableauServiceContext.Instance.CheckBISession(connectionUsers, false);
                    break;
                case BISoftware.BI_PUBLISHER:
                    relogin = await BIPublisherServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.MICROSTRATEGY:
                    relogin = await MicroStrategyServiceContext.Instance.CheckBISession(connectionUsers);
                    break;
                case BISoftware.POWER_BI:
                    // Power BI uses only the first connection user: if its token is not alive, a
                    // connection check decides the result.
                    relogin = PowerBIServiceContext.Instance.IsTokenAlive(connectionUsers[0]);
                    if(!relogin)
                        relogin = await PowerBIServiceContext.Instance.CheckConnection(connectionUsers[0]);
                    break;
                case BISoftware.OBIEE:
                    relogin = await BIServiceContext.Instance.CheckBISession(connectionUsers);
                    // For OBIEE, cookies for the users are created with the configured timeout
                    // only when the session check returns true.
                    if (relogin)
                        await Cookie_Container.CreateUsersCookie(connectionUsers, Settings.TimeOut, false);
                    break;
            }

            return relogin;
        }

        /// <summary>
        /// Sets the busy state and raises the busy-cursor event, then awaits the task-returning
        /// single-argument Run for the item.
        /// </summary>
        private async void Run(DataCompareRunModel run_item, ParallelLoopState loopstate = null)
        {
            // loopstate defaults to null. On cancellation the loop is broken when a loop state is
            // given, and the item is not run.
            if (VerifyCancellationToken())
            {
                // Break tells the parallel loop not to start later iterations.
                loopstate?.Break();
                return;
            }

            Is_BusyModel.SetBusyIndicator(true, "Running ...");
            var tpl = Test_Plan;
            CommonEventArgs commonEventArgs = new CommonEventArgs()
            {
                Data = Test_Plan,
                IsBusy = true
            };
            EventsHandler.RaiseOnBusyCursorChanged(tpl, commonEventArgs);

            await Run(run_item);
        }
    }
}
