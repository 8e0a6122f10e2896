using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Data;
using Selvivik.Entities;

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
