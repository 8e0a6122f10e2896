/*
 * Code-behind for a dialog hosted in a Telerik RadWindow. OK asks the RunViewmodel in DataContext
 * to save, then closes the window with DialogResult true. The close button closes it with false.
 */
using Selvivik.TestPlans.PowerBIRTP;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Selvivik.TestPlans.PowerBIRTP.ViewModel;

namespace Selvivik.TestPlans.Views
{
    /// <summary>
    /// Interaction logic for RunConfigView.xaml
    /// </summary>
    public partial class RunConfigView : UserControl
    {
        public RunConfigView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Closes the hosting window without setting DialogResult. Outside a RadWindow it does
        /// nothing.
        /// </summary>
        private void Close()
        {
            RadWindow radWindow = this.ParentOfType<RadWindow>();
            if (radWindow != null)
            {
                radWindow.Owner = Application.Current.MainWindow;
                radWindow.Close();
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The DataContext must be a RunViewmodel. The save runs before closing, so if it
            // throws, the window stays open.
            RunViewmodel vm = (RunViewmodel)this.DataContext;
            vm.SaveScreenOneAction_normal();
            RadWindow radWindow = this.ParentOfType<RadWindow>();
            if (radWindow != null)
            {
                radWindow.DialogResult = true;
                radWindow.Owner = Application.Current.MainWindow;
                radWindow.Close();
            }
        }       

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {           
            RadWindow radWindow = this.ParentOfType<RadWindow>();
            if (radWindow != null)
            {
                // False lets the caller tell a cancel apart from the OK path, which sets true.
                radWindow.DialogResult = false;
                radWindow.Owner = Application.Current.MainWindow;
                radWindow.Close();
            }
        }
    }
}
