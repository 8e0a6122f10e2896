/*
 * Lets the user change their login credentials for the repository held in TreeModelData.Instance.
 * The constructor takes the selected repository and credential model from that shared instance and
 * makes the control its own DataContext, so the XAML binds straight to SelectedRepository,
 * LoginUser and IsEnabled. Each password box copies its text into LoginUser on every change.
 * Save_Click runs ValidateInputs, which fills _message, and only if that passes asks DBManager to
 * check the credentials before writing the update. Results appear through LoginUser.Message and
 * MessageBrush, red for failure and blue for success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Selvivik.Common;
using System.ComponentModel;
using System.Text;
using Selvivik.Data;
using Selvivik.Entities;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for ChangeCredentialsView.xaml
    /// </summary>
    public partial class ChangeCredentialsView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Each setter raises PropertyChanged so bindings pick up a replaced object; changes made
        /// inside the object are not announced by these setters.
        /// </summary>
        public Repository SelectedRepository { get { return _selectedRepository; } set { _selectedRepository = value; OnPropertyChanged("SelectedRepository"); } }
        public LoginUserModel LoginUser { get { return _loginUser; } set { _loginUser = value;OnPropertyChanged("LoginUser"); } }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        private bool _isEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }


        /// <summary>
        /// Text built by the last ValidateInputs run; Save_Click reads it right after calling
        /// ValidateInputs, so it shows that run's messages.
        /// </summary>
        private string _message = string.Empty;
        private Repository _selectedRepository = new Repository();
        private LoginUserModel _loginUser=new LoginUserModel();
        public ChangeCredentialsView()
        {
            
            SelectedRepository = TreeModelData.Instance.SelectedRepository;
            LoginUser = TreeModelData.Instance.LoginCredentials;
            InitializeComponent();
            // Binding to itself lets XAML paths name this class's properties directly, for example
            // LoginUser.Message.
            this.DataContext = this;
        }
   

        /// <summary>
        /// One handler serves all three password boxes, because PasswordBox.Password cannot be
        /// data-bound. Boxes are told apart by reference, and any box that is neither
        /// currentPassword nor newPassword feeds ConfrimPassword.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = (PasswordBox)sender;
            if (box == currentPassword)
                LoginUser.LoginPassword = box.Password;
            else if (box == newPassword)
                LoginUser.NewPassword = box.Password;
            else
                LoginUser.ConfrimPassword = box.Password;
        }

        /// <summary>
        /// Validation errors stop the save before the database is touched. In both failure paths
        /// the new and confirmation passwords in LoginUser are cleared and the current password is
        /// kept, so only the new pair has to be retyped.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            
                       
            var IsValid=ValidateInputs();
            if (!IsValid)
            {
                LoginUser.MessageBrush = Brushes.Red;
                LoginUser.Message = _message;
                LoginUser.NewPassword =string.Empty;
                LoginUser.ConfrimPassword = string.Empty ;
                return;
            }
            else
            {
                var encryptedPwd = string.Empty;
                // UpdateLoginCredentials is reached only when this returns true; a false result
                // shows a red message and clears the new password pair.
                var ret =DBManager.ValidateLoginCredentials(SelectedRepository,LoginUser,out encryptedPwd, false);
                if(!ret)
                {
                        LoginUser.MessageBrush = Brushes.Red;
                        LoginUser.Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV120").ToString();
                        LoginUser.NewPassword = string.Empty;
                        LoginUser.ConfrimPassword = string.Empty;
                        return;
                  }
                DBManager.UpdateLoginCredentials(SelectedRepository,LoginUser);
                LoginUser.MessageBrush = Brushes.Blue;
                LoginUser.Message = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV121").ToString();
            }
        }

        /// <summary>
        /// Checks every field instead of stopping at the first error, appending one message line
        /// per failed rule. A form with an empty name and a four-letter user name therefore reports
        /// both. Returns false if any rule failed and leaves the combined text in _message.
        /// </summary>
        public bool ValidateInputs()
        {
            var isValid = true;
            StringBuilder sb = new StringBuilder("");
            if (string.IsNullOrEmpty(LoginUser.FullName))
            {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV122").ToString());
                    isValid = false;
            }
            if (string.IsNullOrEmpty(LoginUser.MailAddress))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV123").ToString());
                isValid = false;
            }
            else
            {
                if (!Regex.IsMatch(LoginUser.MailAddress, @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]\.[a-zA-Z][a-zA-Z\.]*[a-zA-Z]$"))
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV124").ToString());
                    isValid = false;
                }

            }
            if (string.IsNullOrEmpty(LoginUser.LoginUserName))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV125").ToString());
                isValid = false;
            }else
            {
                // Five is the minimum: a four-character name adds a message and a five-character
                // one passes.
                if(LoginUser.LoginUserName.Length<5)
                 {
                   sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV126").ToString());
                   isValid = false;
                 }
            }
            if (string.IsNullOrEmpty(LoginUser.LoginPassword))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV127").ToString());
                isValid = false;
            }
            if(string.IsNullOrEmpty(LoginUser.NewPassword))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV128").ToString());
                isValid = false;
            }
            else
            {
                if (LoginUser.NewPassword.Length < 5)
                {
                    sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV129").ToString());
                    isValid = false;
                }

            }
            if (string.IsNullOrEmpty(LoginUser.ConfrimPassword))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV130").ToString());
                isValid = false;
            }
            // Runs even when the fields are empty; a false result also clears both new password
            // fields in LoginUser.
            if (!LoginUser.comparePasswords(false))
            {
                sb.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV131").ToString());
                LoginUser.NewPassword = string.Empty;
                LoginUser.ConfrimPassword = string.Empty;
                isValid = false;
            }
            _message = sb.ToString();
            return isValid;
        }
        private DelegateCommand _HelpClickCommand;
        /// <summary>
        /// Created on first access and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        public DelegateCommand HelpClickCommand
        {
            get
            {
                if (_HelpClickCommand == null)
                {
                    _HelpClickCommand = new DelegateCommand(HelpClickAction);
                }
                return _HelpClickCommand;
            }
        }
        /// <summary>
        /// Expects a string tag, split on backslash and '#', with at least three parts. For A\B#C
        /// it looks up the link for A and C and skips the middle part. Other parameters are
        /// ignored, a blank link opens nothing, and lookup or launch errors are logged instead of
        /// thrown.
        /// </summary>
        void HelpClickAction(object obj)
        {
            if (obj is string)
            {
                try
                {
                    string tag = obj.ToString();
                    string[] tagArr = tag.Split('\\', '#');
                    if (tagArr.Count() > 2)
                    {
                        string helpLink = GlobalSharedData.Instance.HelpLinkCodeCollection.GetHelpLink(tagArr[0], tagArr[2]).ToString();
                        if (!string.IsNullOrEmpty(helpLink.Trim()))
                        {
                            System.Diagnostics.Process.Start(helpLink);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger4Net.WriteException(ex);
                }
            }
        }
    }
}
