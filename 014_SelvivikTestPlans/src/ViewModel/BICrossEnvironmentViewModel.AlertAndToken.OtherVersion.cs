/*
 * Loads the plan's pre-run test case list from the database once for a saved plan. The other three
 * actions pass a snapshot of that list to SaveDashboardCollection with a false or true flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.CommonControls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        private void OnIperationalAlertOccurrenceExecute()
        {
            // Runs only for a saved plan whose list is still empty, so the catalogs are not added
            // twice once they have loaded.
            if (TestPlan.Id > 0 && PreRunCollection.Count <= 0)
            {
                ScheduleConfiguration.Is_Benchmark = false;
                Is_BusyModel.SetBusyIndicator(true, "Loading test cases ...");

                // The database load runs on the calling thread. Only the list and step updates go
                // through the dispatcher.
                EnvRunModelCollection catalogcol = DBHelper.LoadCatalogs(TestPlan, TestPlan.BIModel);

                ApplicationDispatcher.Instance.Dispatch(new Action(() =>
                {
                    SelectedProgressItem.Isinitialized = true;
                    ScheduleConfiguration.Is_Benchmark = false;
                    foreach (var catalog in catalogcol)
                    {

                        PreRunCollection.Add(catalog);
                    }
                }));
            }
        }

        private Task OnSendEmailActionAsync()
        {
            // ToList copies the list, so later changes to PreRunCollection do not reach the save.
            return SaveDashboardCollection(PreRunCollection.ToList(), false);
        }

        private void OnExecuteGenerateToken()
        {

            SaveTestPlanSettings();
            SaveDashboardCollection(PreRunCollection.ToList(), false);
        }

        private Task OnExecuteRefreshTestPlanActive2()
        {
            return SaveDashboardCollection(PreRunCollection.ToList(), true);
        }
    }
}
