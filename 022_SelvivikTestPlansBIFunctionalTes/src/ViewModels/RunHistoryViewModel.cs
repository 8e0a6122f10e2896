using System;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.Data;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels
{
    /// <summary>
    /// View model of the functional plan's Run History step: the plan's stored runs, loaded from
    /// the repository each time the step is shown, and the run chosen among them.
    /// </summary>
    public class RunHistoryViewModel : SelvivikViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;
        private FunctionalHistoryModelCollection _runsCollection = new FunctionalHistoryModelCollection();
        private FunctionalHistoryModel _selectedRun;

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public TestPlan TestPlan { get; private set; }

        public FunctionalHistoryModelCollection RunsCollection
        {
            get { return _runsCollection; }
            set
            {
                _runsCollection = value;
                OnPropertyChanged(() => RunsCollection);
            }
        }

        /// <summary>
        /// The run chosen; choosing one opens it: its test cases' runs are read into its Collection.
        /// </summary>
        public FunctionalHistoryModel SelectedRun
        {
            get { return _selectedRun; }
            set
            {
                _selectedRun = value;
                if (value != null && TestPlan != null)
                {
                    DBHelper.LoadRunTestCases(TestPlan.BIModel, value);
                }
                OnPropertyChanged(() => SelectedRun);
            }
        }

        public void OnViewModelLoaded()
        {
            LoadRuns();
        }

        public void RefreshModelLoaded()
        {
            LoadRuns();
        }

        public void DisposeViewModel()
        {
        }

        /// <summary>
        /// Reads the plan from the step and its runs from the plan's repository; failures are logged
        /// and leave the list as it was.
        /// </summary>
        private void LoadRuns()
        {
            try
            {
                TestPlan = (TestPlan)CurrentStep.Parameters.GetParameterValue("TestPlan");
                if (TestPlan != null)
                {
                    RunsCollection = DBHelper.LoadRunHistory(TestPlan, TestPlan.BIModel);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
    }
}
