/*
 * Keeps run history and chart data in step with the reports list when reports are removed, then
 * saves the reports that remain.
 */
using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Common.Data;
using Selvivik.Common.Helper;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.TestPlans;
using Selvivik.TestPlans.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using EStatus = Selvivik.CommonControls.Model.Upgrade.EStatus;
using Selvivik.Common;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    using Task = System.Threading.Tasks.Task;

    public partial class BIUpgradeViewModel: SchedulerViewModelBase
    {

        /// <summary>
        /// When reports are removed, their report runs in the run history and their chart points
        /// are dropped too, matched on the pair's test case id.
        /// </summary>
        private void ReportsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Remove notifications are acted on; every other action falls through without
            // pruning or saving.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (ReportsCollection != null)
                {
                    foreach (UpgradeCompareModel uc in e.OldItems)
                    {
                        // Groups with a null Collection and entries with a null Model are skipped,
                        // and ToList takes a snapshot so Remove does not change a collection while
                        // it is being enumerated.
                        if (RunHistoryCollection != null && RunHistoryCollection.Count > 0)
                            RunHistoryCollection.Where(rh => rh.Collection != null).ToList().ForEach(rh => rh.Collection.Where(r => r.Model != null && r.Model.TestCaseId == uc.TestCaseId).ToList().ForEach(r => rh.Collection.Remove(r)));

                        // The same snapshot-then-remove pattern applies to chart points, matched
                        // by their Id.
                        ChartCollection.Where(c => c.Id == uc.TestCaseId).ToList().ForEach(sli => ChartCollection.Remove(sli));
                    }

                    // This runs once per event, after every removed item is handled: removing
                    // reports with test case ids 5 and 7 prunes both ids, then saves a single
                    // time.
                    SaveReportsCollection(ReportsCollection.ToList());
                }
            }
        }

    }
}
