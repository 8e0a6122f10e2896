/*
 * Code-behind for a run-configuration control hosted in a RadWindow. OK saves through the
 * BIStressTestingViewModel in its DataContext and closes the window with a true dialog result,
 * while Close closes it with false.
 */
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Selvivik.TestPlans.ViewModel;

namespace Selvivik.TestPlans.Views
{
    public partial class RunConfigView : UserControl
    {
        public RunConfigView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Private helper that closes the hosting RadWindow without setting a dialog result.
        /// </summary>
        void Close()
        {
            var window = this.ParentOfType<RadWindow>();
            if (window != null)
            {
                window.Owner = Application.Current.MainWindow;
                window.Close();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The cast throws if DataContext is not a BIStressTestingViewModel, and the save runs
            // before the window is closed.
            BIStressTestingViewModel viewModel = (BIStressTestingViewModel)DataContext;
            viewModel.SaveScreenOneAction_normal();
            var w = this.ParentOfType<RadWindow>();
            if (w != null)
            {
                w.DialogResult = true;
                w.Owner = Application.Current.MainWindow;
                w.Close();
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            var window = this.ParentOfType<RadWindow>();
            if (window != null)
            {
                window.DialogResult = false;
                window.Owner = Application.Current.MainWindow;
                window.Close();
            }
        }

    }
}
