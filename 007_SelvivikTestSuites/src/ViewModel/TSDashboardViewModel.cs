using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestSuites.Data;
using System.Linq;

namespace Selvivik.TestSuites.ViewModel
{
    /// <summary>
    /// Dashboard of the test suite wizard.
    /// </summary>
    public class TSDashboardViewModel : SchedulerViewModelBase, IViewModel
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

        private TestSuite _test_Suite;

        /// <summary>
        /// The suite with its counts: its content's workbooks, views, data sources and columns,
        /// its rules and tests, and in Fresh_Changes its last run.
        /// </summary>
        public TestSuite Test_Suite
        {
            get { return _test_Suite; }
            set { _test_Suite = value; OnPropertyChanged(() => Test_Suite); }
        }

        /// <summary>
        /// Counts the suite's content and loads its last run from the repository.
        /// </summary>
        public void OnViewModelLoaded()
        {
            TestSuite suite = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestSuite;
            if (suite == null)
                return;
            suite.WorkbookCount = suite.Ts_Metadata_Collection.Count;
            suite.ViewCount = suite.Ts_Metadata_Collection.Sum(m => m.ViewCount);
            suite.DSCount = suite.Ts_Metadata_Collection.Sum(m => m.DSCount);
            suite.ColumnCount = suite.Ts_Metadata_Collection.Sum(m => m.ColumnCount);
            suite.RuleCount = suite.Ts_Rules_Collection.Count;
            suite.TestsCount = suite.Ts_Tests_collection.Count;
            if (suite.Id != 0 && suite.BIModel != null)
            {
                suite.Fresh_Changes = DBHelper.LoadTestSuiteLastRunDetails(suite, suite.BIModel);
                suite.New_WorkbookCount = suite.Fresh_Changes.New_WorkbookCount;
                suite.New_ViewCount = suite.Fresh_Changes.New_ViewCount;
                suite.New_DSCount = suite.Fresh_Changes.New_DSCount;
                suite.New_ColumnCount = suite.Fresh_Changes.New_ColumnCount;
            }
            Test_Suite = suite;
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
