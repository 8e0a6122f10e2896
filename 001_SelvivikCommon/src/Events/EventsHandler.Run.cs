using System;

namespace Selvivik.Common.Events
{
    public partial class EventsHandler
    {
        /// <summary>A plan's run started or ended: its host refreshes which commands it offers (Data: the run's view model).</summary>
        public static event EventHandler<CommonEventArgs> OnRefreshCommandVisibility;

        /// <summary>A plan's run ended: the screens of the run (PlanId, TempTestPlanRunId) are reset.</summary>
        public static event EventHandler<CommonEventArgs> OnManageTestRunViewReset;

        public static void RaiseOnRefreshCommandVisibility(object sender, CommonEventArgs eventArgs)
        {
            if (OnRefreshCommandVisibility != null)
                OnRefreshCommandVisibility(sender, eventArgs);
        }

        public static void RaiseOnManageTestRunViewReset(object sender, CommonEventArgs eventArgs)
        {
            if (OnManageTestRunViewReset != null)
                OnManageTestRunViewReset(sender, eventArgs);
        }
    }
}
