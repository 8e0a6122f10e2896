/*
 * Builds the BO credentials panel, checks new DataContext values for a BIConnectionViewModel_New,
 * and copies the typed password into the connection model. The password path does its own direct
 * cast, so it does not depend on the DataContextChanged check.
 */
using Selvivik.Common;
using Selvivik.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BOCredentials.xaml
    /// </summary>
    public partial class BOCredentials : UserControl
    {
        public BOCredentials()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(this.Event_DataContextChanged);

        }
        private void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext == null || !(this.DataContext is BIConnectionViewModel_New))
            {
                return;
            }
            else
            {
                BIConnectionViewModel_New _viewModel = (BIConnectionViewModel_New)this.DataContext;
            }
        }

        /// <summary>
        /// Writes each password change straight to BIConnection.Password, because
        /// PasswordBox.Password cannot be bound from XAML. A DataContext that is not a
        /// BIConnectionViewModel_New makes this cast throw.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).BIConnection.Password = ((PasswordBox)sender).Password;
        }
    }
}
