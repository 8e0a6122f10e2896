using System;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Catalog;
using Selvivik.Lib;
using Selvivik.TestPlans.Data;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BICrossEnvironmentViewModel : SchedulerViewModelBase
    {
        /// <summary>
        /// Reads the plan's past runs from the repository of its connection, shows them and
        /// selects the newest. The busy indicator is left to the caller.
        /// </summary>
        private void LoadRunHistory()
        {
            try
            {
                EnvRunHistoryCollection history = DBHelper.LoadRunHistory(TestPlan, TestPlan.BIModel);
                ApplicationDispatcher.Instance.Dispatch(() =>
                {
                    RunHistoryCollection = history;
                    SelectLatestRunHistory();
                });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
