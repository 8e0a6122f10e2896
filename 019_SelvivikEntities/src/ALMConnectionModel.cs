/*
 * Holds one ALM server connection's settings and UI state as a bindable object. Every property
 * setter stores its value and then calls the base class's OnPropertyChanged with a lambda naming
 * that property. Most string fields start as empty strings, so their getters return "" rather than
 * null until a caller assigns null. Setting LoginUserName also re-parses Url through
 * ExtractDetailsFromUrl, which fills Host, PortNumber and Protocol before the LoginUserName change
 * is announced. MessageBrush is left out of XML serialization.
 */
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Xml.Serialization;
using System.Windows.Media;
using Selvivik.Common;

namespace Selvivik.Entities
{
    public class ALMConnectionModel : SelvivikViewModelBase
    {
        /// <summary>
        /// Starting at String.Empty keeps bound text and string checks from seeing null before the
        /// first assignment. _updated_by, _created_by and _statusMessage have no initializer and
        /// rely on their getters instead.
        /// </summary>
        string _protocol = String.Empty;
        string _name = String.Empty;
        string _url = String.Empty;
        string _userName = String.Empty;
        string _password = String.Empty;
        string _host = String.Empty;
        string _domain = String.Empty;
        string _project = String.Empty;
        int _id;
        string _message = String.Empty;
        int _portNumber;
        bool _IsChecked;
        bool _IsSelected;
        DateTime _CREATED_DATE;
        DateTime _UPDATED_DATE;
        string _updated_by;
        string _created_by;
        bool _connectStatus;
        string _statusMessage;
        bool _isEditing;
        bool _IsEnabled;
        string _editUserName = String.Empty;
        /// <summary>
        /// This is the login name until LoginUserName is assigned; unlike the other strings it is
        /// not empty at construction.
        /// </summary>
        string _loginUserName = "admin";
        /// <summary>
        /// This stays null until assigned, since no initializer sets it.
        /// </summary>
        private Brush _messageBrush;

        public int Id
        {
            get
            {
                return _id;
            }
            set
            {
                // The setter has no equality check, so assigning the same value again still raises
                // the notification; the same holds for every property below.
                _id = value;
                OnPropertyChanged(() => this.Id);
            }
        }

        public string Protocol
        {
            get
            {
                return _protocol;
            }
            set
            {
                _protocol = value;
                OnPropertyChanged(() => this.Protocol);
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                OnPropertyChanged(() => this.Name);
            }
        }

        public string Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
                OnPropertyChanged(() => this.Url);
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                OnPropertyChanged(() => this.UserName);
            }
        }

        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
                OnPropertyChanged(() => this.Password);
            }
        }

        public string Host
        {
            get
            {
                return _host;
            }
            set
            {
                _host = value;
                OnPropertyChanged(() => this.Host);
            }
        }

        public int PortNumber
        {
            get
            {
                return _portNumber;
            }
            set
            {
                _portNumber = value;
                OnPropertyChanged(() => this.PortNumber);
            }
        }

        public string Domain
        {
            get
            {
                return _domain;
            }
            set
            {
                _domain = value;
                OnPropertyChanged(() => this.Domain);
            }
        }

        public string Project
        {
            get
            {
                return _project;
            }
            set
            {
                _project = value;
                OnPropertyChanged(() => this.Project);
            }
        }

        public bool IsChecked
        {
            get
            {
                return _IsChecked;
            }
            set
            {
                _IsChecked = value;
                OnPropertyChanged(() => this.IsChecked);
            }
        }

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                _IsSelected = value;
                OnPropertyChanged(() => this.IsSelected);
            }
        }

        public DateTime CREATED_DATE
        {
            get
            {
                return _CREATED_DATE;
            }
            set
            {
                _CREATED_DATE = value;
                OnPropertyChanged(() => this.CREATED_DATE);
            }
        }

        public DateTime UPDATED_DATE
        {
            get
            {
                return _UPDATED_DATE;
            }
            set
            {
                _UPDATED_DATE = value;
                OnPropertyChanged(() => this.UPDATED_DATE);
            }
        }

        public string Updated_By
        {
            get
            {
                // A null backing field is replaced with an empty string and kept, so callers never
                // receive null. The replacement happens inside the getter and raises no change
                // notification.
                if (String.IsNullOrEmpty(_updated_by))
                {
                    _updated_by = String.Empty;
                }
                return _updated_by;
            }
            set
            {
                _updated_by = value;
                OnPropertyChanged(() => this.Updated_By);
            }
        }

        public string Created_By
        {
            get
            {
                // This uses the same null-to-empty rule as Updated_By.
                if (String.IsNullOrEmpty(_created_by))
                {
                    _created_by = String.Empty;
                }
                return _created_by;
            }
            set
            {
                _created_by = value;
                OnPropertyChanged(() => this.Created_By);
            }
        }

        public bool ConnectStatus
        {
            get
            {
                return _connectStatus;
            }
            set
            {
                _connectStatus = value;
                OnPropertyChanged(() => this.ConnectStatus);
            }
        }

        public string StatusMessage
        {
            get
            {
                // As with Updated_By, a null value becomes "" on first read, with no notification.
                if (String.IsNullOrEmpty(_statusMessage))
                {
                    _statusMessage = String.Empty;
                }
                return _statusMessage;
            }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => this.StatusMessage);
            }
        }

        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                _isEditing = value;
                OnPropertyChanged(() => this.IsEditing);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _IsEnabled;
            }
            set
            {
                _IsEnabled = value;
                OnPropertyChanged(() => this.IsEnabled);
            }
        }

        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
                OnPropertyChanged(() => this.Message);
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// XmlSerializer skips this property, so a serialized connection carries no brush, and one
        /// read back from XML has MessageBrush null.
        /// </summary>
        [XmlIgnore]
        public Brush MessageBrush
        {
            get { return _messageBrush; }
            set { _messageBrush = value; this.OnPropertyChanged(() => this.MessageBrush); }
        }

        public string EditUserName
        {
            get
            {
                return _editUserName;
            }
            set
            {
                _editUserName = value;
                OnPropertyChanged(() => this.EditUserName);
            }
        }

        public string LoginUserName
        {
            get
            {
                return _loginUserName;
            }
            set
            {
                _loginUserName = value;
                // Url is re-parsed before LoginUserName's own notification, so listeners to that
                // notification already see the updated Host, PortNumber and Protocol, each of
                // which raised its own notification first.
                ExtractDetailsFromUrl();
                OnPropertyChanged(() => this.LoginUserName);
            }
        }

        /// <summary>
        /// Derives Host, PortNumber and Protocol from Url, but only for an absolute http or https
        /// URL. A null, relative or other-scheme Url leaves all three unchanged rather than
        /// clearing them. Setting Url does not call this, so callers must call it to refresh these
        /// fields.
        /// </summary>
        public void ExtractDetailsFromUrl()
        {
            Uri uriResult;

            // The && short-circuits, so Scheme is read only when TryCreate succeeded and uriResult
            // is set. Uri.TryCreate returns false for a null Url.
            bool result = Uri.TryCreate(this.Url, UriKind.Absolute, out uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp ||
                uriResult.Scheme == Uri.UriSchemeHttps);
            if (result)
            {
                // Uri.Port falls back to the scheme's default when the URL names no port: an https
                // URL without one gives 443 and an http one gives 80, while an explicit ":8080"
                // gives 8080.
                this.PortNumber = uriResult.Port;
                this.Host = uriResult.Host;
                // Scheme is lower-case "http" or "https" here, since only those two passed the
                // check above.
                this.Protocol = uriResult.Scheme;
            }
        }
    }
}
