using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// Run step of the performance plan: holds the plan taken from the step's parameters.
    /// </summary>
    public class RunViewModel : SchedulerViewModelBase, IViewModel
    {
        private TestPlan _testPlan;

        public TestPlan Test_Plan
        {
            get { return _testPlan; }
            set { _testPlan = value; OnPropertyChanged(() => Test_Plan); }
        }

        private ProgressBarItem _currentStep;

        /// <summary>
        /// Setting the step takes the plan from its parameters when it carries one.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
                if (value != null && value.Parameters != null)
                    Test_Plan = value.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
