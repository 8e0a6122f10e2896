using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// The compared data of one report run: validation, matched rows and the benchmark and result
    /// data with their duplicates, from a ReportRunResultsViewModel over the run.
    /// </summary>
    public partial class ReportRunResultView : UserControl
    {
        private ReportRunResultsViewModel _viewModel;

        public ReportRunResultView(ReportRunModel runModel, TestPlan testPlan)
        {
            InitializeComponent();
            this._viewModel = new ReportRunResultsViewModel(runModel, testPlan);
            this.DataContext = this._viewModel;
        }
    }
}
