using System.Windows.Controls;
using Selvivik.Entities;

namespace Selvivik.CommonControls.TestSuites
{
    /// <summary>
    /// The "Test Suites" tab: shows the test-suite screen of the TESTSUITE module beside the
    /// program for the tab's suite, found through TestPlanTaskFactory; empty when that module is
    /// not there.
    /// </summary>
    public class TestSuites : ContentControl
    {
        public TestSuites(TestSuite suite)
        {
            ITestPlanTask task = TestPlanTaskFactory.CreateWizardTask("TESTSUITE");
            if (task != null)
                Content = task.GetTestPlan(suite);
        }
    }
}
