using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.CommonControls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// The results of one test case's run, shown in the run results window of the data-compare
    /// plan: the data-compare run results of the common controls.
    /// </summary>
    public class RunResultsViewModel : DataCompareRunResultsViewModel
    {
        public RunResultsViewModel(DataCompareRunModel runModel, TestPlan testPlan) : base(runModel, testPlan)
        {
        }
    }
}
