using System.Diagnostics;
using System.IO;
using System.Windows;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;

namespace Selvivik.TestPlans.PowerBIRTP
{
    /// <summary>
    /// A report run's output: the page its run step wrote (opened in the default browser), how
    /// long it took, its status and message.
    /// </summary>
    public partial class PowerBIReportPagesView : Window
    {
        public PowerBIReportPagesView()
        {
            InitializeComponent();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            PBIReportPagesViewModel viewModel = DataContext as PBIReportPagesViewModel;
            if (viewModel != null && File.Exists(viewModel.PagePath))
                Process.Start(new ProcessStartInfo(viewModel.PagePath) { UseShellExecute = true });
        }
    }
}
