/*
 * Code-behind for a Power BI credentials control whose DataContext is expected to be a
 * BIConnectionViewModel_New. On load it calls the view model's BIConnectionView_Loaded. Each
 * change in the password box is copied by hand into BIConnection.Password, because
 * PasswordBox.Password is not a bindable dependency property.
 */
using Selvivik.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common.Logging;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for PowerBICredentials.xaml
    /// </summary>
    public partial class PowerBICredentials : UserControl
    {
        public PowerBICredentials()
        {
            InitializeComponent();

            this.DataContextChanged += Event_DataContextChanged;
        }

        /// <summary>
        /// The type test skips the call when DataContext is null or holds another view model type.
        /// </summary>
        private void PowerBICredentials_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null && DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New connectionViewModel = (BIConnectionViewModel_New)DataContext;
                connectionViewModel.BIConnectionView_Loaded();
            }
        }

        private void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null && DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New connectionViewModel = (BIConnectionViewModel_New)DataContext;
            }
        }


        /// <summary>
        /// DataContext is cast directly, so it must already be a BIConnectionViewModel_New with a
        /// non-null BIConnection when the user types.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).BIConnection.Password = ((PasswordBox)sender).Password;
        }
    }
}
