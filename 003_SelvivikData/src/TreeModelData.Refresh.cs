namespace Selvivik.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using Selvivik.Entities;

    public partial class TreeModelData
    {
        /// <summary>
        /// The ids (with the names) of the repository's plans in the test-plan tree.
        /// </summary>
        private Dictionary<string, string> GetTestPlanIds(Repository repository)
        {
            Dictionary<string, string> ids = new Dictionary<string, string>();
            foreach (TestPlan plan in TestPlans.Where(t => t.Children != null && t.Tag is Repository && ((Repository)t.Tag).Name == repository.Name).SelectMany(t => t.Children))
            {
                ids[plan.Id.ToString()] = plan.Name;
            }
            return ids;
        }

        /// <summary>
        /// Reads again the selected folders and the ALM run information of the listed plans, and
        /// of tprs when it is not among them yet.
        /// </summary>
        private void GetTestPlansRefresh(Repository repository, Dictionary<string, string> ids, TestPlan tprs)
        {
            List<TestPlan> plans = TestPlans.Where(t => t.Children != null).SelectMany(t => t.Children).Where(p => ids.ContainsKey(p.Id.ToString())).ToList();
            if (tprs != null && !ids.ContainsKey(tprs.Id.ToString()))
            {
                plans.Add(tprs);
            }
            foreach (TestPlan plan in plans)
            {
                string folders = null;
                plan.ALM_Run_Info = DBManager.GetTestplans_addinfo(repository, plan, ref folders);
                if (folders != null)
                {
                    plan.BIFolderSelection = folders;
                }
            }
        }
    }
}
