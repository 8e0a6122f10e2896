using Selvivik.Controls.ViewModel;
using Selvivik.Entities;

namespace Selvivik.Controls.Registration
{
    /// <summary>
    /// The admin options page: it binds the login view model's licence and tool members, as the login's
    /// dialog showing it does, so the admin page is given one.
    /// </summary>
    public partial class BIToolSelection : IView
    {
        public IViewModel DataSource
        {
            get { return DataContext as IViewModel; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            LogInViewModel viewModel = new LogInViewModel();
            viewModel.TabCmdPath = viewModel.SelectedRepository?.TabCmdPath;
            viewModel.CheckSoftwareSelectionAvalability();
            DataContext = viewModel;
        }

        public void SetCurrentStep(ProgressBarItem step)
        {
        }
    }
}
