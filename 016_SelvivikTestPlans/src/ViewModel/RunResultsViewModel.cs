using Selvivik.CommonControls.Model.Upgrade;
using Selvivik.Entities;

namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The results of one report pair's run, shown in the run results window of the upgrade plan.
    /// </summary>
    public class RunResultsViewModel : SelvivikViewModelBase
    {
        public RunResultsViewModel(UpgradeRunModel runModel, TestPlan testPlan)
        {
            SelectedRun_Model = runModel;
            TestPlan = testPlan;
        }

        /// <summary>
        /// The run whose comparison queries and results are shown.
        /// </summary>
        public UpgradeRunModel SelectedRun_Model { get; private set; }

        /// <summary>
        /// The plan the run belongs to.
        /// </summary>
        public TestPlan TestPlan { get; private set; }
    }
}
