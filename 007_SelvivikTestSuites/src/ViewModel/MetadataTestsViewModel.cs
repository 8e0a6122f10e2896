using Selvivik.Entities;
using Selvivik.Lib;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Step of the test suite wizard that lists the suite's tests.
    /// </summary>
    public class MetadataTestsViewModel : SchedulerViewModelBase, IViewModel
    {
        private ProgressBarItem _currentStep;

        /// <summary>
        /// The wizard step this view shows; the host sets it with the run's shared parameters.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; OnPropertyChanged(() => CurrentStep); }
        }

        private TestSuiteObjectsCollection _tests;

        /// <summary>
        /// The suite's tests: the test plans it runs, each with its flag and last status.
        /// </summary>
        public TestSuiteObjectsCollection Tests
        {
            get { if (_tests == null) _tests = new TestSuiteObjectsCollection(); return _tests; }
            set { _tests = value; OnPropertyChanged(() => Tests); }
        }

        private TestSuite _test_Suite;

        public TestSuite Test_Suite
        {
            get { return _test_Suite; }
            set { _test_Suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        public void OnViewModelLoaded()
        {
            TestSuite suite = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestSuite;
            if (suite == null)
                return;
            Test_Suite = suite;
            Tests = suite.Ts_Tests_collection;
        }

        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        public void DisposeViewModel()
        {
            base.Dispose();
        }
    }
}
