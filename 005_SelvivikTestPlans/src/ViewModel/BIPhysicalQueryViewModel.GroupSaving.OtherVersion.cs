/*
 * SaveGroups saves the plan settings, then, off the UI thread, the groups of every test plan in
 * the tree's plan collection, with a busy indicator shown while it works.
 */
using Selvivik.Lib;
using System;
using System.Collections.Generic;
using System.Linq;
using Selvivik.Data;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model;
using Selvivik.TestPlans.Data;
using System.Windows;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Controls;
using Selvivik.CommonControls.Model.PhysicalQuery;
using Selvivik.CommonControls.Helper;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIPhysicalQueryViewModel : SchedulerViewModelBase
    {

        /// <summary>
        /// This is async void, so callers cannot await it; a failure in either save is logged here
        /// and not rethrown.
        /// </summary>
        public async void SaveGroups()
        {
            Is_BusyModel.SetBusyIndicator(true, "Saving ...");
            try
            {
                // The settings are saved first; if that save throws, the group save is skipped and
                // control goes to the catch.
                await SaveTestPlanSettings();
                await Task.Run(() => DBHelper.SaveGroups(TreeModelData.Instance.TestPlanCollection));
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // This runs on success and on failure alike, so the indicator set above is always
                // cleared.
                Is_BusyModel.SetBusyIndicator(false);
            }
        }
    }
}
