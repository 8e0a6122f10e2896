/*
 * Runs the selected test plan on demand from the accounts view. It shows a busy indicator and
 * checks the BI session with the service context that matches the model's BI software type. If
 * that check passes, it runs the plan on a background thread with a new cancellation token. Every
 * exception is logged, and the busy state is cleared when the run ends.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    public partial class SelectAccountsViewModel : SchedulerViewModelBase, IViewModel
    {
        /// <summary>
        /// Because this is async void, callers cannot await it or see its errors, so each exception
        /// is caught and logged here instead of being rethrown.
        /// </summary>
        public async void RunNowClick()
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();
                Is_BusyModel.SetBusyIndicator(true, "Checking Connection ...");
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });

                // Starts as true, so a software type that matches no branch skips the session
                // check and goes straight to execution.
                bool value = true;

                if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                    value = await BIServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS)
                    value = await SAPBOServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.COGNOS)
                    value = await CognosServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.TABLEAU)
                    value = await TableauServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel }, false);
                else if (BIModel.BI_Type.softwareType == BISoftware.BI_PUBLISHER)
                    value = await BIPublisherServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel });
                else if (BIModel.BI_Type.softwareType == BISoftware.MICROSTRATEGY)
                    value = await MicroStrategyServiceContext.Instance.CheckBISession(new List<BIModel> { BIModel });
                // When the session check returns false, nothing is executed; the outer finally
                // still clears the busy indicator.
                if (value)
                {
                    // Only OBIEE gets a users' cookie, built in Cookie_Container with
                    // Settings.TimeOut, before execution.
                    if (BIModel.BI_Type.softwareType == BISoftware.OBIEE)
                        await Cookie_Container.CreateUsersCookie(new List<BIModel> { BIModel }, Settings.TimeOut, false);
                    Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                    EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                    // A new CancellationTokenSource replaces the Task_Canceller field on each run,
                    // and its token is the one handed to the engine.
                    Task_Canceller = new CancellationTokenSource();
                    try
                    {
                        Is_BusyModel.SetBusyIndicator(true, "Loading ...");
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = true });
                        // Task.Run keeps plan execution off the UI thread, and the await resumes
                        // here once it finishes or throws.
                        await Task.Run(() => ExecutionEngine.Instance.ExecuteTestPlan(Test_Plan, Settings,token: Task_Canceller.Token));
                    }
                    catch (OperationCanceledException ex)
                    {
                        // Cancellation is logged at Info level with the plan name, then its
                        // details, and is not rethrown.
                        Logger4Net.Write(LogLevel.Info, string.Format("{0} Test Plan Execution Aborted", Test_Plan.Name));
                        Logger4Net.WriteException(ex);
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                    finally
                    {
                        // Clears the busy state however execution ends; the outer finally repeats
                        // this for paths that never reach execution.
                        Is_BusyModel.SetBusyIndicator(false);
                        EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures from culture setup, the session checks and cookie creation.
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(Test_Plan, new CommonEventArgs() { Data = Test_Plan, IsBusy = false });
            }
        }
    }
}
