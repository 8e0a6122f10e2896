/*
 * Binds an AccountSettingsViewModel to this SSO connections view through the IView contract.
 */
using Selvivik.Controls.ViewModel;
using Selvivik.Entities;
using System.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for manage_SSOconnections.xaml
    /// </summary>
    public partial class Manage_SSOConnections : UserControl, IView
    {
        public Manage_SSOConnections()
        {
            InitializeComponent();
        }

        public IViewModel DataSource
        {
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            // Assigns through DataSource, so each call replaces DataContext with a new
            // AccountSettingsViewModel.
            AccountSettingsViewModel vm = new AccountSettingsViewModel();
            DataSource = vm;
        }

        /// <summary>
        /// Empty body, so progress steps have no effect on this view.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem step)
        {
        }
    }
}
