using System.Windows.Controls;
using Selvivik.CommonControls.Model.Report;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// The report plan's reports (its test cases), with the save, run and properties commands.
    /// </summary>
    public partial class SelectReportsView : UserControl
    {
        public SelectReportsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A row added to the grid is a report of the plan's connection and user, so its formats
        /// are those of the connection's reports; it starts in the plan's default format.
        /// </summary>
        private void OnNewReport(object sender, InitializingNewItemEventArgs e)
        {
            BIReportViewModel plan = (BIReportViewModel)DataContext;
            ReportModel report = (ReportModel)e.NewItem;
            report.TestPlan = plan.TestPlan;
            report.ModelType = BIModelType.Report;
            report.BIModel = plan.BIModel;
            report.SelectedFormat = plan.Settings.DefaultFormat;
        }
    }
}
