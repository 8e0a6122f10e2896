using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Entities;
using System.Windows;

namespace Selvivik.Controls.ViewModel
{
    public partial class BIConnectionViewModel_New
    {
        private BIConnectionType _selectedConnectionType;
        /// <summary>
        /// How the connection logs in to the BI server.
        /// </summary>
        public BIConnectionType SelectedConnectionType
        {
            get { return _selectedConnectionType; }
            set
            {
                _selectedConnectionType = value;
                OnPropertyChanged(() => SelectedConnectionType);
            }
        }

        private bool _isNew;
        private Visibility _usageTrackingVisibility;
        private Visibility _buttonsVisibility;
        private Visibility _powerBI_Save_Visibility;

        /// <summary>
        /// Shows the single sign-on template choice; hidden for the connection kinds that log in
        /// without it.
        /// </summary>
        public Visibility Sso_template_Visibility
        {
            get { return _Sso_template_Visibility; }
            set
            {
                _Sso_template_Visibility = value;
                OnPropertyChanged(() => Sso_template_Visibility);
            }
        }

        /// <summary>
        /// Shows the save button of the Power BI connection page.
        /// </summary>
        public Visibility PowerBI_Save_Visibility
        {
            get { return _powerBI_Save_Visibility; }
            set
            {
                _powerBI_Save_Visibility = value;
                OnPropertyChanged(() => PowerBI_Save_Visibility);
            }
        }

        /// <summary>
        /// The REST API version the connection uses.
        /// </summary>
        public TableauVersionInfo SelectedApiVersion
        {
            get { return _selectedApiVersion; }
            set
            {
                _selectedApiVersion = value;
                OnPropertyChanged(() => SelectedApiVersion);
            }
        }

        private MessageModel _apiErrorMessage = new MessageModel();
        /// <summary>
        /// The outcome of the last save or check, shown on the page.
        /// </summary>
        public MessageModel ApiErrorMessage
        {
            get { return _apiErrorMessage; }
            set
            {
                _apiErrorMessage = value;
                OnPropertyChanged(() => ApiErrorMessage);
            }
        }

        /// <summary>
        /// Shows the text in the busy indicator, on the UI thread.
        /// </summary>
        private void DispatchText(string text)
        {
            ApplicationDispatcher.Instance.Dispatch(() => Is_BusyModel.ChangeMessage(text));
        }
    }
}
