/*
 * Builds the publisher credentials panel and pushes the typed password into the connection model.
 */
using Selvivik.Common;
using Selvivik.Controls.ViewModel;
using System.Windows;
using System.Windows.Controls;
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for BIPublisherCredentials.xaml
    /// </summary>
    public partial class BIPublisherCredentials : UserControl
    {
        public BIPublisherCredentials()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound in XAML, so each
        /// change is copied to BIConnection.Password here. DataContext must be a
        /// BIConnectionViewModel_New, or the cast throws.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).BIConnection.Password = ((PasswordBox)sender).Password;
        }
    }
}
