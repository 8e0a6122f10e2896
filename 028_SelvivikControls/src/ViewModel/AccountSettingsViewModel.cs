using System.Collections.ObjectModel;
using Selvivik.Controls.Model;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Admin options: the list of pages; choosing one makes it the step AdminOptionsBehaviour shows.
    /// </summary>
    public class AccountSettingsViewModel : SelvivikViewModelBase, IViewModel
    {
        AccountSettingsOptions _selectedOption;
        ProgressBarItem _currentStep;

        public AccountSettingsViewModel()
        {
            Options = new ObservableCollection<AccountSettingsOptions>();
            foreach (string option in new[] { "My Account", "Manage BI Validator Groups", "Manage Users", "Manage ALM Connections",
                "Manage Password Vaults", "Manage Active Directory Connections", "SMTP Settings", "Manage Server",
                "Manage MicroStrategy Server", "License Information", "Select BI Tools", "Config Settings", "Security", "Email Templates" })
                Options.Add(new AccountSettingsOptions { Option = option, Icon = option });
            SelectedOption = Options[0];
        }

        public ObservableCollection<AccountSettingsOptions> Options { get; private set; }

        public AccountSettingsOptions SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                _selectedOption = value;
                OnPropertyChanged(() => SelectedOption);
                if (value != null)
                    CurrentStep = new ProgressBarItem { Text = value.Option };
            }
        }

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
        }

        public void DisposeViewModel()
        {
        }
    }
}
