/*
 * SMTPSettingsModel holds SMTP mail server settings as bindable properties, each setter passing
 * its own property to OnPropertyChanged from SelvivikViewModelBase, along with a message and a
 * brush for displaying it. Every field starts at a default, so the string properties hold empty
 * text rather than null until assigned. comparePasswords checks the password against its
 * confirmation, and SMTPSettingsModelCollection is an observable list of these models.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Xml.Serialization;

namespace Selvivik.Entities
{
    public class SMTPSettingsModel : SelvivikViewModelBase
    {
        int _Id = 0;

        public int Id
        {
            get { return _Id; }
            set
            {
                _Id = value;
                OnPropertyChanged(() => Id);
            }
        }

        int _USER_ID = 0;

        public int USER_ID
        {
            get { return _USER_ID; }
            set
            {
                _USER_ID = value;
                OnPropertyChanged(() => USER_ID);
            }
        }

        string _SMTPServer = "";

        public string SMTPServer
        {
            get { return _SMTPServer; }
            set
            {
                _SMTPServer = value;
                OnPropertyChanged(() => SMTPServer);
            }
        }

        /// <summary>
        /// Port is a string defaulting to 587, so nothing here checks that it is numeric or within
        /// range.
        /// </summary>
        string _Port = "587";

        public string Port
        {
            get { return _Port; }
            set
            {
                _Port = value;
                OnPropertyChanged(() => Port);
            }
        }

        string _UserName = "";

        public string UserName
        {
            get { return _UserName; }
            set
            {
                _UserName = value;
                OnPropertyChanged(() => UserName);
            }
        }

        /// <summary>
        /// Defaults to None, so a new model has no authentication mode selected.
        /// </summary>
        SMTP_Auth_Types _Authentication_Type = SMTP_Auth_Types.None;

        public SMTP_Auth_Types Authentication_Type
        {
            get { return _Authentication_Type; }
            set
            {
                _Authentication_Type = value;
                OnPropertyChanged(() => Authentication_Type);
            }
        }

        string _Password = "";

        public string Password
        {
            get { return _Password; }
            set
            {
                _Password = value;
                OnPropertyChanged(() => Password);
            }
        }

        string _ConfirmPassword = "";

        public string ConfirmPassword
        {
            get { return _ConfirmPassword; }
            set
            {
                _ConfirmPassword = value;
                OnPropertyChanged(() => ConfirmPassword);
            }
        }

        /// <summary>
        /// Timeout is a string defaulting to 40; its unit and parsing are not defined here.
        /// </summary>
        string _Timeout = "40";

        public string Timeout
        {
            get { return _Timeout; }
            set
            {
                _Timeout = value;
                OnPropertyChanged(() => Timeout);
            }
        }

        string _CreatedBy = "";

        public string CreatedBy
        {
            get { return _CreatedBy; }
            set
            {
                _CreatedBy = value;
                OnPropertyChanged(() => CreatedBy);
            }
        }

        string _UpdatedBy = "";

        public string UpdatedBy
        {
            get { return _UpdatedBy; }
            set
            {
                _UpdatedBy = value;
                OnPropertyChanged(() => UpdatedBy);
            }
        }

        /// <summary>
        /// EnableSSL starts true, so a new model has it on unless it is cleared.
        /// </summary>
        bool _EnableSSL = true;

        public bool EnableSSL
        {
            get { return _EnableSSL; }
            set
            {
                _EnableSSL = value;
                OnPropertyChanged(() => EnableSSL);
            }
        }

        string _TestUserName = "";

        public string TestUserName
        {
            get { return _TestUserName; }
            set
            {
                _TestUserName = value;
                OnPropertyChanged(() => TestUserName);
            }
        }

        Brush _messageBrush;

        /// <summary>
        /// XmlSerializer skips this Brush, so a serialized model keeps the message text but not its
        /// colour.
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

        string _Message = "";

        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Returns true only when Password and ConfirmPassword match under a culture-invariant,
        /// case-sensitive comparison: "abc" against "abc" gives true, while "abc" against "ABC"
        /// gives false. A null ConfirmPassword gives false, and a null Password throws
        /// NullReferenceException because Equals is called on it.
        /// </summary>
        public bool comparePasswords()
        {
            if (Password.Equals(ConfirmPassword, StringComparison.InvariantCulture))
                return true;

            return false;
        }
    }

    /// <summary>
    /// Adds nothing to ObservableCollection, whose CollectionChanged event lets bound lists follow
    /// additions and removals.
    /// </summary>
    public class SMTPSettingsModelCollection : ObservableCollection<SMTPSettingsModel>
    {

    }
}
