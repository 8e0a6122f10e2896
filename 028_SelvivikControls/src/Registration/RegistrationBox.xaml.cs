/*
 * Code-behind for a registration dialog that creates its own URegViewModel, binds it as the data
 * context, and closes the hosting RadWindow with a dialog result. Cancel always closes with false.
 * OK closes with true only when the view model's Validate call succeeds, and otherwise leaves the
 * window open.
 */
using Selvivik.Common;
using Selvivik.Controls.ViewModel;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Selvivik.Common.Logging;

namespace Selvivik.Controls.Registration
{
    /// <summary>
    /// Interaction logic for RegistrationBox.xaml
    /// </summary>
    public partial class RegistrationBox : UserControl
    {
        Selvivik.Controls.ViewModel.URegViewModel _viewModel;

        public RegistrationBox()
        {
            InitializeComponent();
            // The view model is created after InitializeComponent and then set as DataContext, so
            // bindings declared in the markup resolve against it.
            this.ViewModel = new URegViewModel();
            this.DataContext = this.ViewModel;
        }

        public URegViewModel ViewModel
        {
            get { return _viewModel; }
            set { _viewModel = value; }
        }

        /// <summary>
        /// For Cancel
        /// </summary>
        private void OnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close(false);
        }

        /// <summary>
        /// For click of ok button
        /// </summary>
        private void OnOk_Click(object sender, RoutedEventArgs e)
        {
            bool result=this.ViewModel.Validate();
            if (result)
            { 
                Close(result);   
            }
        }
    
        /// <summary>
        /// Close Registration Box Window
        /// </summary>
        private void Close(bool flag)
        {
            // If the control is not hosted inside a RadWindow, nothing happens and the dialog
            // stays open.
            RadWindow window = this.ParentOfType<RadWindow>();
            if (window != null)
            {
                window.Owner = Application.Current.MainWindow;
                window.DialogResult = flag;
                window.Close();
            }
        }
    }
}
