/*
 * Manages LDAP connection entries for an AccountSettingsViewModel held in DataContext. The
 * authentication combo box gets exactly three AuthenticationTypes choices at construction. The
 * reset handler rebuilds those choices and then asks the view model to reset its new-LDAP model.
 * Password edits are copied straight into NewLdap.Password. Trace entries and exits plus any
 * exception go to Logger4Net.
 */
using Selvivik.Common.Logging;
using Selvivik.Controls.ViewModel;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using System.DirectoryServices;
using AuthenticationTypes = System.DirectoryServices.AuthenticationTypes;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for Manage_LdapConnections.xaml
    /// </summary>
    public partial class Manage_LdapConnections : UserControl
    {
        public Manage_LdapConnections()
        {
            this.InitializeComponent();
            // Clearing first leaves only the three values added below, whatever the XAML declared.
            this.qc_sv_trcb2.Items.Clear();
            this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Anonymous);
            this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Secure);
            this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Encryption);
        }
        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be data-bound, so each
        /// change is pushed into the view model by hand.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((AccountSettingsViewModel)DataContext).NewLdap.Password = ((PasswordBox)sender).Password;
        }

        private void ShowInputForm_Click(object sender, RoutedEventArgs e)
        {
           
        }

        private void BindEmptyModel_Click(object sender, RoutedEventArgs e)
        {
            Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Entry:");
            try
            {
                // With no DataContext nothing is reset, but entry and exit are still traced.
                if(this.DataContext != null)
                {
                    AccountSettingsViewModel _accountSettingsViewModel = (AccountSettingsViewModel)this.DataContext;
                    // The same clear-then-add as the constructor, so repeated resets never
                    // duplicate entries.
                    this.qc_sv_trcb2.Items.Clear();
                    this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Anonymous);
                    this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Secure);
                    this.qc_sv_trcb2.Items.Add(AuthenticationTypes.Encryption);
                    _accountSettingsViewModel.ResetNewLDAPModel();
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the exit trace below still runs.
                Logger4Net.WriteException(ex);
            }
            Logger4Net.Write(LogLevel.Trace, $"{MethodBase.GetCurrentMethod().Name} Method Exit:");
        }
    }
}
