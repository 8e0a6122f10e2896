/*
 * Credentials form whose DataContext is expected to be a BIConnectionViewModel_New. The password
 * box copies each change into BIConnection.Password, because PasswordBox.Password cannot be bound.
 * The constructor subscribes to DataContextChanged, and that handler only checks the view model's
 * type without changing anything.
 */
using System.Windows;
using System.Windows.Controls;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using Selvivik.Data;
using Selvivik.Entities;
using Entities = Selvivik.Entities;
using System.Xaml;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for MicroStrategyCredentials.xaml
    /// </summary>
    public partial class MicroStrategyCredentials : UserControl
    {
        
        public MicroStrategyCredentials()
        {
            InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(Event_DataContextChanged);
            
        }
        void Event_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null && this.DataContext is BIConnectionViewModel_New)
            {
                BIConnectionViewModel_New ViewModel = (BIConnectionViewModel_New)this.DataContext;
                
            }
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((BIConnectionViewModel_New)DataContext).BIConnection.Password = ((PasswordBox)sender).Password;
        }
    }
}
