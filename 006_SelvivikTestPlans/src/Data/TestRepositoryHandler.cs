/*
 * A single shared instance forwards a plan's notification list to
 * TreeModelData.UpdateNotificationSchedule, keyed by the plan's Id and passing an empty string as
 * the third argument.
 */
using System.Collections.Generic;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.TestPlans.Data
{
    /// <summary>Saves a plan's e-mail notifications in the selected repository.</summary>
    public class TestRepositoryHandler
    {
        /// <summary>
        /// Created once when the class is first used, so every caller shares this instance.
        /// </summary>
        private static readonly TestRepositoryHandler instance = new TestRepositoryHandler();

        public static TestRepositoryHandler Instance
        {
            get { return instance; }
        }

        public void UpdateNotificationSchedule(TestPlan testPlan, List<Notification> notifications)
        {
            TreeModelData.Instance.UpdateNotificationSchedule(testPlan.Id, notifications, string.Empty);
        }
    }
}
