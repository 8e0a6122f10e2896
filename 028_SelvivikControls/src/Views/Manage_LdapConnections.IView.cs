using Selvivik.Entities;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// The admin options page: its view model is the account settings one its handlers read.
    /// </summary>
    public partial class Manage_LdapConnections : IView
    {
        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            DataSource = new Selvivik.Controls.ViewModel.AccountSettingsViewModel();
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }
    }
}
