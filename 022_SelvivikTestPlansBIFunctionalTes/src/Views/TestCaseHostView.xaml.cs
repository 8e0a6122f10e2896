using Selvivik.ArchitectedInterfaces;
using Selvivik.CommonControls.Model.Functional;
using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for TestCaseHostView.xaml: the tasks of a dashboard test case during a
    /// run, with the state of each.
    /// </summary>
    public partial class TestCaseHostView : UserControl
    {
        private readonly TestCaseHostViewModel viewModel;

        /// <summary>
        /// Shows the test case and plan that the run step's parameters hold.
        /// </summary>
        public TestCaseHostView(ParametersCollection parameters)
        {
            InitializeComponent();
            viewModel = new TestCaseHostViewModel(parameters.GetParameterValue(ConstantNames.TestCase) as ITestCaseModel);
            // The first task is shown beside the list, as its own step (its type, its Id).
            var task = (parameters.GetParameterValue(ConstantNames.TestCase) as FunctionalTestCaseModel)?.SelectedTasksCollection.FirstOrDefault();
            parameters.SetParameterValue("TaskId", task != null ? task.Id : string.Empty);
            viewModel.CurrentStep = new ProgressBarItem { Parameters = parameters, Text = task != null ? task.Type.ToString().ToUpper() : string.Empty };
            DataContext = viewModel;
            viewModel.OnViewModelLoaded();
        }

        /// <summary>
        /// Shows the run state of the given test case's tasks.
        /// </summary>
        public void Update_Run_Status(ITestCaseModel testCase)
        {
            Dispatcher.Invoke(() => viewModel.CurrentTestCase = testCase as FunctionalTestCaseModel);
        }
    }
}
