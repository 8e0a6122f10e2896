using Selvivik.Entities;
using Selvivik.TestSuites.ViewModel;
using Selvivik.TestSuites.Views;
using System;
using System.Linq;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// The TESTSUITE module's entry: the test-suite wizard for a new suite or for the suite passed in.
    /// </summary>
    public class TestSuiteTask : ITestPlanTask
    {
        public void Execute()
        {
            throw new NotSupportedException();
        }

        public void Reset()
        {
            throw new NotSupportedException();
        }

        public object GetTestPlan()
        {
            TestSuiteView view = new TestSuiteView();
            view.InitializeViewSource();
            return view;
        }

        /// <summary>
        /// The argument must be a TestSuite, or the cast throws. Its saved connection is matched by
        /// id among the listed ones; when it is no longer listed the first one is used. The suite's
        /// rules, tests and content objects are read from the repository.
        /// </summary>
        public object GetTestPlan(object testPlan)
        {
            TestSuiteView view = new TestSuiteView();
            TestSuite suite = (TestSuite)testPlan;
            TSViewModel viewModel = new TSViewModel();
            BIModel saved = suite.BIModel;
            viewModel.Test_Suite = suite;
            if (saved != null)
                viewModel.BIModel = viewModel.BICollection.Where(m => m.Id == saved.Id).FirstOrDefault() ?? viewModel.BICollection.FirstOrDefault();
            viewModel.LoadTestSuite();
            view.DataContext = viewModel;
            return view;
        }
    }
}
