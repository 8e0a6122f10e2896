using Selvivik.CommonControls;
using Selvivik.Entities;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Selvivik.Controls.Model
{
    /// <summary>
    /// <para>Defines the properties of a single account settings menu option</para>
    /// </summary>
    public class AccountSettingsOptions : SelvivikViewModelBase
    {
        private string _option;
        private string _Icon;
        private bool _IsChecked;
        private UserControl _content;

        /// <summary>
        /// Gets and sets the name of the settings option
        /// </summary>
        public string Option
        {
            get
            {
                // A null or empty value is stored back as an empty string, so this getter never
                // returns null; that write raises no change notification.
                if (string.IsNullOrEmpty(_option))
                    _option = string.Empty;

                return _option;
            }
            set
            {
                _option = value;
                // Notification is raised on every assignment, even when the value is unchanged, so
                // bound screens refresh each time.
                OnPropertyChanged(() => Option);
            }
        }

        /// <summary>
        /// Gets and sets the icon of the settings option
        /// </summary>
        public string Icon
        {
            get
            {
                return _Icon;
            }
            set
            {
                _Icon = value;
                OnPropertyChanged(() => Icon);
            }
        }

        /// <summary>
        /// Gets and sets whether the settings option is checked
        /// </summary>
        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// The view shown when this option is chosen. Replacing it notifies the bound screen so it
        /// can swap the displayed control.
        /// </summary>
        public UserControl Content
        {
            get { return _content; }
            set
            {
                _content = value; OnPropertyChanged(() => Content);
            }
        }

        void settingsMenuAction(object item)
        {
            if (item != null)
            { }
            return;
        }


    }

    /// <summary>
    /// collection for AccountSettingsOptions
    /// </summary>
    public class AccountSettingsCollection:ObservableCollection<AccountSettingsOptions>
    {

    }
}
