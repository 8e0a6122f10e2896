using Selvivik.Entities;
using Selvivik.TestPlans.BIFunctionalTestPlan.ViewModels;
using System.Windows.Controls;

namespace Selvivik.TestPlans.BIFunctionalTestPlan.Views
{
    /// <summary>
    /// Interaction logic for WorkbookAssertionsView.xaml: the assertions of a workbook test case
    /// for the given step.
    /// </summary>
    public partial class WorkbookAssertionsView : UserControl
    {
        public WorkbookAssertionsView(ProgressBarItem step)
        {
            InitializeComponent();
            var viewModel = new WorkbookAssertionsViewModel(step);
            DataContext = viewModel;
            viewModel.OnViewModelLoaded();
        }
    }
}
