using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    /// <summary>
    /// View model of the start step: shows the plan the step carries in its parameters.
    /// </summary>
    public class StartViewModel : SchedulerViewModelBase, IViewModel
    {
        public TestPlan TestPlan
        {
            get { return Test_Plan; }
        }

        public void OnViewModelLoaded()
        {
            LoadTestPlan();
        }

        public void RefreshModelLoaded()
        {
            LoadTestPlan();
        }

        public void DisposeViewModel()
        {
        }

        private void LoadTestPlan()
        {
            if (CurrentStep != null && CurrentStep.Parameters != null)
            {
                Test_Plan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                OnPropertyChanged(() => TestPlan);
            }
        }
    }
}
