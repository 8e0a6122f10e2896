/*
 * Reruns BeginThread on a pool thread when an edit event names the plan this view model holds.
 */
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using System;
using System.Threading.Tasks;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    public partial class SelectPagesViewModel : SelvivikViewModelBase, IViewModel
    {
        private async void OnTestEditPlanChanged(CommonEventArgs e)
        {
            try
            {
                if (((TestPlan)e.Plan).Id == TestPlan_Details.Id)
                {
                    await Task.Run(BeginThread);
                }
            }
            catch (Exception ex)
            {
                // Async void gives callers no task, so cast or BeginThread errors are logged here.
                Logger4Net.WriteException(ex);
            }
        }
    }
}
