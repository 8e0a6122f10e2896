/*
 * Two handlers for the plan-opened event. Each acts only when the opened plan has this view
 * model's Id and the selected tab shows a plan of the same name. One starts browsing and adding
 * dashboard pages. The other reloads the logs on a pool thread. In both, an exception is logged
 * and not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Stress;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel : SchedulerViewModelBase
    {
        async void TestPlansEventManagerOnTestPlanOpened(object s, CommonEventArgs e)
        {
            try
            {
                // The cast throws if Plan is not a TestPlan, and the catch below logs it.
                TestPlan testPlan = (TestPlan)(e.Plan);
                TabModel selectedTab =
                    TreeModelData.Instance.TabsData.Where(r => r.IsSelected)
                        .FirstOrDefault();

                if (testPlan.Id == TestPlan.Id && selectedTab != null &&
                    selectedTab.TestPlan.Name == TestPlan.Name)
                {
                    // BrowseAndAddDashboardPages is called directly, with a null argument, and is
                    // not awaited.
                    BrowseAndAddDashboardPages(null);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        async void ReloadOnTestPlanOpened(object s, CommonEventArgs e)
        {
            try
            {
                TestPlan testPlan = (TestPlan)(e.Plan);
                TabModel selectedTab =
                    TreeModelData.Instance.TabsData.Where(r => r.IsSelected)
                        .FirstOrDefault();

                if (testPlan.Id == TestPlan.Id && selectedTab != null &&
                    selectedTab.TestPlan.Name == TestPlan.Name)
                {
                    // ReloadLogs runs on a pool thread so the UI is not held while the logs load.
                    await Task.Run(() => ReloadLogs());
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
