using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The results of one test case's run, shown in the run results window of the data-compare
    /// plan.
    /// </summary>
    public class RunResultsViewModel : SelvivikViewModelBase
    {
        public RunResultsViewModel(DataCompareRunModel runModel, TestPlan testPlan)
        {
            SelectedRun_Model = runModel;
            TestPlan = testPlan;
        }

        /// <summary>
        /// The run whose comparison queries and results are shown.
        /// </summary>
        public DataCompareRunModel SelectedRun_Model { get; private set; }

        /// <summary>
        /// The plan the run belongs to.
        /// </summary>
        public TestPlan TestPlan { get; private set; }
    }
}
