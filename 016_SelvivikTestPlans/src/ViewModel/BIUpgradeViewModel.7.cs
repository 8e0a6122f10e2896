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
        /// When reports are removed, their run history rows and charts are dropped too, matched on
        /// both the old and new ids.
        /// </summary>
        private void ReportsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (ReportsCollection != null)
                {
                    foreach (UpgradeCompareModel uc in e.OldItems)
                    {
                        if (RunHistoryCollection != null && RunHistoryCollection.Count > 0)
                            RunHistoryCollection.RemoveWhere(rh => rh.OldId == uc.Id || rh.NewId == uc.Id);

                        ChartCollection.Where(c => c.Id == uc.Id).ToList().ForEach(sli => ChartCollection.Remove(sli));
                    }

                    // This save is not awaited, so it runs after the handler returns and any
                    // failure in it is not observed.
                    SaveReportsCollection(ReportsCollection.ToList());
                }
            }
        }

    }
}
