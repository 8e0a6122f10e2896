using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Entities;

namespace Selvivik.Data
{
    public partial class TreeModelData
    {
        /// <summary>
        /// Stores a plan that was changed: added when its project holds no plan of its Id yet,
        /// updated otherwise; the save is announced before the write, as the plan screens do.
        /// </summary>
        public Task SaveModifiedTestPlan(TestPlan plan)
        {
            return Task.Run(() =>
            {
                TestPlan project = TestPlanCollection.FirstOrDefault(p => p.TestPlanId == plan.TestPlanId);
                bool isNew = project == null || !project.Children.Any(c => c.Id == plan.Id);
                TestPlanActionDetails details = new TestPlanActionDetails { TestPlan = plan, TPAction = isNew ? TestPlanAction.Add : TestPlanAction.Update };
                EventsHandler.RaiseOnSave(plan, new CommonEventArgs { Data = details });
                if (isNew)
                    TestPlanManager.SaveToDataBase(plan);
                else
                    TestPlanManager.UpdateToDatabase(plan);
            });
        }

        /// <summary>
        /// Stores the plan's notification list through the main screen's notification save, on the
        /// UI thread (it may alert); a failure is logged.
        /// </summary>
        public Task SaveNotifyList(TestPlan plan, ICollectionView notify)
        {
            return ApplicationDispatcher.Instance.DispatchAsync(() =>
            {
                try
                {
                    EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs { Tag = notify, Plan = plan });
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            });
        }
    }
}
