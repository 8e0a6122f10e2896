/*
 * Event handlers of the stress view model for the Run column and run navigation. Each event
 * handler acts only when two things hold: the event's plan has this view model's Id, and the
 * selected tab shows a plan with the same name. Other open tabs therefore ignore the event. One
 * handler resets the stress parameters on a worker thread, and another rebuilds the parameters of
 * a single row. RunRunCommand checks connections before it navigates away from step four.
 * Exceptions are logged and not rethrown, because an exception that leaves an async void method is
 * raised on the synchronization context.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        private async void RunColumn_OnTestPlanClicked(object o, CommonEventArgs e)
        {
            try
            {
                // The cast throws if Plan is not a TestPlan; the catch below only logs that.
                TestPlan plan = (TestPlan)e.Plan;
                // This is null when no tab is selected, and then the handler does nothing.
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
                {
                    await Task.Run(ResetStressParameters);
                }
            }
            catch(Exception ex)
            {
                Logger4Net.WriteException(ex); 
            }
        }

        private async Task RunRunCommand(object obj)
        {
            try
            {
                // CheckConnections runs off the UI thread; a false result skips navigation and
                // shows no message.
                if (await Task.Run(() => CheckConnections()))
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                    // NavigateFromPanel is queued only after NavigateFromStepFour has completed.
                    await this.NavigateFromStepFour();
                    ApplicationDispatcher.Instance.Dispatch(() => NavigateFromPanel());
                }
            }catch(Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                // The indicator is cleared whether or not navigation took place.
                Is_BusyModel.SetBusyIndicator(false);
            }
            
        }

        private async void OnStressParametersRequested(object o, CommonEventArgs e)
        {
            try
            {
                TestPlan plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (plan.Id == this.TestPlan.Id && tab != null && tab.TestPlan.Name == this.TestPlan.Name)
                {
                    // e.Id is matched against the row Id; if no row matches, nothing is rebuilt.
                    int model_id = e.Id;
                    var model = StressDataCollection.Where(r => r.Id == model_id).FirstOrDefault();
                    if (model != null)
                    {
                        // Is_New is true only while CreateParameterCollection is running, and it
                        // is set back to false once that call completes.
                        model.Is_New = true;
                        await CreateParameterCollection(model);
                        model.Is_New = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
