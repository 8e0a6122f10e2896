/*
 * Carries one user's login and account state for WPF binding: identity, password entry fields,
 * permission flags, LDAP selection, a status message with its brush, and the service URLs. Most
 * setters store the value and notify. Some have side effects: MailAddress also writes to
 * GlobalSharedData, and IsLDAPUser also sets LDAPConVisibility. EditAccess is recomputed on each
 * read from AdminAccess and the "EditPermissions" configuration entry. comparePasswords checks the
 * confirmation text against either LoginPassword or NewPassword. The URL getters fall back to
 * localhost defaults and trim whitespace.
 */
using Selvivik.Common;
using System.Windows;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class LoginUserModel : SelvivikViewModelBase
    {
        private string _fullName = string.Empty;
        private string _mailAddress = string.Empty;
        /// <summary>
        /// Starts as "admin" rather than empty, so a new model already carries that login name.
        /// </summary>
        private string _loginUserName = "admin";
        private string _editUserName = string.Empty;
        private bool _isEditing;
        private bool _IsEnabled = true;
        /// <summary>
        /// Has no initializer, so LoginPassword is null until set, and its getter has no
        /// empty-string guard, unlike the other password fields.
        /// </summary>
        private string _loginPassword;
        private string _loginPasswordencoded;
        private string _newPassword;
        private string _confrimPassword;
        private bool _adminAccess;
        private bool _EditAccess;
        private bool _IsLDAPUser;
        private bool _IsReportingUser;
        /// <summary>
        /// Starts Collapsed to match _IsLDAPUser starting false. The IsLDAPUser setter keeps the
        /// two in step, but assigning LDAPConVisibility directly can make them differ.
        /// </summary>
        private Visibility _LDAPConVisibility = Visibility.Collapsed;
        private LdapConnectionModel _SelectedLDAP;
        private int _Ldap_con_id;
        private int _userId;
        private string _message = string.Empty;
        private Brush _messageBrush;
        private bool _isLoggedin;
        private AccessGroupsModelCollection _accessGroups;
        private bool _canErase = true;
        private bool _remember_me = true;
        
        /// <summary>
        /// These initial values are the same strings that the URL getters restore when the field is
        /// null or empty.
        /// </summary>
        private string _server_url = "http://localhost:6090/BIValidatorService";
        private string _micro_server_url = "http://localhost:6090/BIValidatorServices";
        private int _server_id;

        #region Constructor
        public LoginUserModel() : base()
        {

        }
        #endregion

        #region Properties

        public string FullName
        {
            get
            {
                return _fullName;
            }
            set
            {
                _fullName = value;
                OnPropertyChanged(() => FullName);
            }
        }

        public string MailAddress
        {
            get
            {
                return _mailAddress;
            }
            set
            {
                _mailAddress = value;
                // Every assignment, including null or an unchanged value, is copied to the shared
                // GlobalSharedData value before notifying. The shared value therefore follows the
                // last model whose MailAddress was set.
                GlobalSharedData.Instance.MailAddress = value;
                OnPropertyChanged(() => MailAddress);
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
                OnPropertyChanged(() => LoginUserName);
            }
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
                OnPropertyChanged(() => EditUserName);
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
                OnPropertyChanged(() => IsEditing);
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
                OnPropertyChanged(() => IsEnabled);
            }
        }

        public string LoginPassword
        {
            get
            {
                return _loginPassword;
            }
            set
            {
                _loginPassword = value;
                OnPropertyChanged(() => LoginPassword);
            }
        }

        public string LoginPasswordencoded
        {
            get
            {
                // Like NewPassword and ConfrimPassword, a null or empty value reads back as
                // string.Empty.
                if (string.IsNullOrEmpty(_loginPasswordencoded))
                {
                    _loginPasswordencoded = string.Empty;
                }
                return _loginPasswordencoded;
            }
            set
            {
                _loginPasswordencoded = value;
                OnPropertyChanged(() => LoginPasswordencoded);
            }
        }

        public string NewPassword
        {
            get
            {
                if (string.IsNullOrEmpty(_newPassword))
                {
                    _newPassword = string.Empty;
                }
                return _newPassword;
            }
            set
            {
                _newPassword = value;
                OnPropertyChanged(() => NewPassword);
            }
        }

        public string ConfrimPassword
        {
            get
            {
                if (string.IsNullOrEmpty(_confrimPassword))
                {
                    _confrimPassword = string.Empty;
                }
                return _confrimPassword;
            }
            set
            {
                _confrimPassword = value;
                OnPropertyChanged(() => ConfrimPassword);
            }
        }

        public bool AdminAccess
        {
            get
            {
                return _adminAccess;
            }
            set
            {
                _adminAccess = value;
                OnPropertyChanged(() => AdminAccess);
            }
        }

        public bool EditAccess
        {
            // Read-only and recomputed on each get. Admins always get true. Others get the parsed
            // configuration flag. AdminAccess raises only its own notification, so bindings
            // re-read EditAccess only when something else triggers them.
            get
            {
                if (!AdminAccess)
                {
                    bool _isEdit = false;
                    // bool.TryParse leaves false on failure. For example, "True" or "true" gives
                    // true, while "yes" or "1" gives false.
                    bool.TryParse(ConfigSharedData.Instance.ConfigSettings["EditPermissions"].ToString(), out _isEdit);
                    _EditAccess = _isEdit;


                }
                else
                {
                    _EditAccess = AdminAccess;
                }

                return _EditAccess;
            }
        }

        public bool IsLDAPUser
        {
            get
            {
                return _IsLDAPUser;
            }
            set
            {
                _IsLDAPUser = value;
                // LDAPConVisibility is set first, so its notification fires before the one for
                // IsLDAPUser.
                if (value)
                {
                    LDAPConVisibility = Visibility.Visible;
                }
                else
                {
                    LDAPConVisibility = Visibility.Collapsed;
                }
                OnPropertyChanged(() => IsLDAPUser);
            }
        }

        public bool IsReportingUser
        {
            get
            {
                return _IsReportingUser;
            }
            set
            {
                _IsReportingUser = value;
                OnPropertyChanged(() => IsReportingUser);
            }
        }


        public Visibility LDAPConVisibility
        {
            get { return _LDAPConVisibility; }
            set
            {
                _LDAPConVisibility = value;
                OnPropertyChanged(() => LDAPConVisibility);
            }
        }

        public LdapConnectionModel SelectedLDAP
        {
            get { return _SelectedLDAP; }
            set
            {
                _SelectedLDAP = value;
                OnPropertyChanged(() => SelectedLDAP);
            }
        }

        public int Ldap_con_id
        {
            get { return _Ldap_con_id; }
            set
            {
                _Ldap_con_id = value;
                OnPropertyChanged(() => Ldap_con_id);
            }
        }

        public int UserId
        {
            get { return _userId; }
            set
            {
                _userId = value;
                OnPropertyChanged(() => UserId);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Excluded from XmlSerializer output; the brush is display state only.
        /// </summary>
        [XmlIgnore]
        public Brush MessageBrush
        {
            get { return _messageBrush; }
            set
            {
                _messageBrush = value;
                OnPropertyChanged(() => MessageBrush);
            }
        }

        public bool IsLoggedin
        {
            get { return _isLoggedin; }
            set
            {
                _isLoggedin = value;
                OnPropertyChanged(() => IsLoggedin);
            }
        }

        public AccessGroupsModelCollection AccessGroups
        {
            get { return _accessGroups; }
            set
            {
                _accessGroups = value;
                OnPropertyChanged(() => AccessGroups);
            }
        }

        public bool CanErase
        {
            get
            {
                return _canErase;
            }
            set
            {
                _canErase = value;
                OnPropertyChanged(() => CanErase);
            }
        }

        public bool Remember_me
        {
            get
            {
                return _remember_me;
            }
            set
            {
                _remember_me = value;
                OnPropertyChanged(() => Remember_me);
            }
        }

        #endregion


        #region Public Method

        /// <summary>
        /// Returns true when the confirmation matches the password being set: LoginPassword for a
        /// new user, NewPassword otherwise. The comparison uses the invariant culture and is
        /// case-sensitive. For example, "abc" against "Abc" gives false.
        /// </summary>
        public bool comparePasswords(bool newUser)
        {
            if (newUser)
            {
                // LoginPassword must be set before this call, because a null LoginPassword makes
                // this Equals call throw NullReferenceException.
                if (LoginPassword.Equals(ConfrimPassword, System.StringComparison.InvariantCulture))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Both getters turn null into string.Empty, so when neither NewPassword nor
                // ConfrimPassword was set this compares "" with "" and returns true.
                if (NewPassword.Equals(ConfrimPassword, System.StringComparison.InvariantCulture))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        #endregion

        public string Server_Url
        {
            get
            {
                // A null or empty value is restored to the default, then trimmed, and the trimmed
                // text is stored back without a notification. A whitespace-only value, such as "
                // ", trims to "" and is returned empty once. The following read sees "" and
                // restores the default.
                if (string.IsNullOrEmpty(_server_url))
                {
                    _server_url = "http://localhost:6090/BIValidatorService";
                }
                _server_url = _server_url.Trim();
                return _server_url;
            }
            set
            {
                _server_url = value;

                OnPropertyChanged(() => Server_Url);
            }
        }

        public string Micro_Server_Url
        {
            get
            {
                // Same fallback-and-trim steps as Server_Url, with its own default path.
                if (string.IsNullOrEmpty(_micro_server_url))
                {
                    _micro_server_url = "http://localhost:6090/BIValidatorServices";
                }
                _micro_server_url = _micro_server_url.Trim();
                return _micro_server_url;
            }
            set
            {
                _micro_server_url = value;

                OnPropertyChanged(() => Micro_Server_Url);
            }
        }

        public int Server_Id
        {
            get { return _server_id; }
            set
            {
                _server_id = value;
                OnPropertyChanged(() => Server_Id);
            }
        }
    }
}
