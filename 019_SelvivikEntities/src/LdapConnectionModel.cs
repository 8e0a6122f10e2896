/*
 * A bindable settings record for one directory connection: address, credentials, the BASEDN and
 * UserDN strings, authentication type, audit fields and UI state such as selection, editing and a
 * status message with its brush. Each setter stores the value and raises change notification even
 * when the value is unchanged. ExtractDetailsFromUrl derives Host and PortNumber from Url and runs
 * whenever LoginUserName is set, so Url must be assigned before LoginUserName for those fields to
 * follow it.
 */
using System;

using Selvivik.Common;
using System.Xml.Serialization;
using System.Windows.Media;

namespace Selvivik.Entities
{
    public class LdapConnectionModel : SelvivikViewModelBase
    {
        public LdapConnectionModel()
        {
        }

        #region Properties

        private int _id;
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged(() => Id);
            }
        }
        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(() => Name);
            }
        }
        /// <summary>
        /// Not parsed when set; only ExtractDetailsFromUrl reads it.
        /// </summary>
        private string _url = string.Empty;
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                OnPropertyChanged(() => Url);
            }
        }
        private string _userName = string.Empty;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                OnPropertyChanged(() => UserName);
            }
        }
        private string _password = string.Empty;
        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                OnPropertyChanged(() => Password);
            }
        }
        /// <summary>
        /// Overwritten by ExtractDetailsFromUrl whenever a valid http or https Url is present, so a
        /// value set here may be replaced.
        /// </summary>
        private string _host = string.Empty;
        public string Host
        {
            get { return _host; }
            set
            {
                _host = value;
                OnPropertyChanged(() => Host);
            }
        }
        /// <summary>
        /// 0 until set, either directly or by ExtractDetailsFromUrl.
        /// </summary>
        private int _portNumber;
        public int PortNumber
        {
            get { return _portNumber; }
            set
            {
                _portNumber = value;
                OnPropertyChanged(() => PortNumber);
            }
        }
        /// <summary>
        /// Starts as Secure, so a new model uses that authentication type unless it is changed.
        /// </summary>
        private AuthenticationTypes _AuthType = AuthenticationTypes.Secure;
        public AuthenticationTypes AuthType
        {
            get { return _AuthType; }
            set
            {
                _AuthType = value;
                OnPropertyChanged(() => AuthType);
            }
        }

        private string _basedn = string.Empty;
        public string BASEDN
        {
            get { return _basedn; }
            set
            {
                _basedn = value;
                OnPropertyChanged(() => BASEDN);
            }
        }
        private string _userdn = string.Empty;
        public string UserDN
        {
            get { return _userdn; }
            set
            {
                _userdn = value;
                OnPropertyChanged(() => UserDN);
            }
        }
        /// <summary>
        /// IsChecked and IsSelected are separate flags, and both start false.
        /// </summary>
        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                OnPropertyChanged(() => IsChecked);
            }
        }
        private bool _IsSelected;
        public bool IsSelected
        {
            get { return _IsSelected; }
            set
            {
                _IsSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }
        /// <summary>
        /// CREATED_DATE and UPDATED_DATE hold default(DateTime) until assigned; nothing in this
        /// class stamps them.
        /// </summary>
        private DateTime _CREATED_DATE;
        public DateTime CREATED_DATE
        {
            get { return _CREATED_DATE; }
            set
            {
                _CREATED_DATE = value;
                OnPropertyChanged(() => CREATED_DATE);
            }
        }
        private DateTime _UPDATED_DATE;
        public DateTime UPDATED_DATE
        {
            get { return _UPDATED_DATE; }
            set
            {
                _UPDATED_DATE = value;
                OnPropertyChanged(() => UPDATED_DATE);
            }
        }

        /// <summary>
        /// The getter turns a null backing value into an empty string and stores it, so readers
        /// never get null; that replacement raises no change notification.
        /// </summary>
        private string _updated_by;
        public string Updated_By
        {
            get
            {
                if (string.IsNullOrEmpty(_updated_by))
                    _updated_by = string.Empty;
                return _updated_by;
            }
            set
            {
                _updated_by = value;
                OnPropertyChanged(() => Updated_By);
            }
        }

        /// <summary>
        /// Same null-to-empty rule as Updated_By.
        /// </summary>
        private string _created_by;
        public string Created_By
        {
            get
            {
                if (string.IsNullOrEmpty(_created_by))
                    _created_by = string.Empty;

                return _created_by;
            }
            set
            {
                _created_by = value;
                OnPropertyChanged(() => Created_By);
            }
        }
        private bool _connectStatus = false;
        public bool ConnectStatus
        {
            get { return _connectStatus; }
            set
            {
                _connectStatus = value;
                OnPropertyChanged(() => ConnectStatus);
            }
        }
        /// <summary>
        /// Same null-to-empty rule as Updated_By.
        /// </summary>
        private string _statusMessage;
        public string StatusMessage
        {
            get
            {
                if (string.IsNullOrEmpty(_statusMessage))
                    _statusMessage = string.Empty;

                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }
        private bool _isEditing;
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                _isEditing = value;
                OnPropertyChanged(() => IsEditing);
            }
        }
        /// <summary>
        /// Enabled by default, unlike the other flags, which start false.
        /// </summary>
        private bool _IsEnabled = true;
        public bool IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged(() => IsEnabled);
            }
        }
        private string _message = string.Empty;
        public string Message
        {
            get { return _message; }

            set
            {
                this._message = value;
                OnPropertyChanged(() => Message);
                this.OnPropertyChanged(() => Message);
            }
        }
        private System.Windows.Media.Brush _messageBrush;
        /// <summary>
        /// Left out of XML serialization, so the brush has to be set again after the model is read
        /// back.
        /// </summary>
        [XmlIgnore]
        public Brush MessageBrush
        {
            get
            {
                return _messageBrush;
            }
            set
            {
                _messageBrush = value;
                this.OnPropertyChanged(() => MessageBrush);
            }
        }
        private string _editUserName = string.Empty;
        public string EditUserName
        {
            get { return _editUserName; }
            set
            {
                _editUserName = value;
                OnPropertyChanged(() => EditUserName);
            }
        }
        /// <summary>
        /// Starts as a fixed default name rather than empty.
        /// </summary>
        private string _loginUserName = "admin";
        public string LoginUserName
        {
            get
            {
                return _loginUserName;
            }
            set
            {
                _loginUserName = value;
                // Runs before the change notification, so listeners to LoginUserName already see
                // Host and PortNumber refreshed from the current Url.
                ExtractDetailsFromUrl();
                OnPropertyChanged(() => LoginUserName);
            }
        }
        /// <summary>
        /// Public, so callers can also run it directly after changing Url, because the Url setter
        /// does not trigger it.
        /// </summary>
        public void ExtractDetailsFromUrl()
        {
            Uri urlCheck;
            // Only an absolute URL with an http or https scheme passes; a relative address or any
            // other scheme leaves Host and PortNumber untouched.
            bool check = Uri.TryCreate(Url, UriKind.Absolute, out urlCheck)
                && (urlCheck.Scheme == Uri.UriSchemeHttp || urlCheck.Scheme == Uri.UriSchemeHttps);
            if (check)
            {
                // Uri.Port gives the explicit port or the scheme's default, e.g. an https URL with
                // no port sets 443 and one ending in :8443 sets 8443; both assignments raise their
                // own notifications.
                PortNumber = urlCheck.Port;
                Host = urlCheck.Host;
            }
        }

        #endregion
    }
}
