using System;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Lib;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Writes the catalog settings into the plan and raises the plan's save.
        /// </summary>
        public async Task SaveTestPlanSettings()
        {
            if (GlobalSharedData.Instance.IsServer) return;

            try
            {
                TestPlan.Settings = Settings.ToString();
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs());
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Replaces the plan's group mappings with the groups selected now (none when none is).
        /// </summary>
        private async Task SaveTestPlanGroups()
        {
            if (!GlobalSharedData.Instance.IsServer)
            {
                try
                {
                    DBManager.DeleteTPGroupMapping(this.TestPlan);
                    var selectedGroups = this.GroupsCollection.Where(g => g.IsSelected).ToList();
                    DBManager.SaveTPGroupMapping(this.TestPlan, selectedGroups);
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
    }
}
