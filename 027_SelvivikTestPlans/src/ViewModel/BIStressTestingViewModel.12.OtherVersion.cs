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
                TestPlan plan = (TestPlan)e.Plan;
                var tab = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                // Only the view model that owns the clicked plan and whose tab is selected reacts;
                // other open stress tabs receive the same event and must ignore it.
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
                // Navigation happens only when the connection check passes; otherwise the busy
                // indicator is never set, and the finally block still clears it.
                if (await Task.Run(() => CheckConnections()))
                {
                    Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                    await this.NavigateFromStepFour();
                    // Panel navigation touches UI elements, so it is dispatched after the
                    // step-four navigation has finished.
                    ApplicationDispatcher.Instance.Dispatch(() => NavigateFromPanel());
                }
            }catch(Exception e)
            {
                Logger4Net.WriteException(e);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
            }
            
        }
    }
}
