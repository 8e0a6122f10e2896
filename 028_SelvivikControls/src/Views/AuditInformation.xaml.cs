/*
 * Shows audit results for a repository. GetData_Click passes the chosen user's id, the start and
 * end dates and the selected type text to DBManager.Get_Audit_Results, then binds the returned
 * table to ResultsGrid. The repository is read once, when the control is built.
 * BindEmptyModel_Click refills the type list only when the data context is an
 * AccountSettingsViewModel.
 */
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Logging;
using Selvivik.CommonControls;
using Selvivik.Controls;
using Selvivik.Controls.ViewModel;
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Data;
using System.DirectoryServices;
using AuthenticationTypes = System.DirectoryServices.AuthenticationTypes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FontAwesome.WPF;
using System.Reflection;
using Telerik.Windows.Controls;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for AuditInformation.xaml
    /// </summary>
    public partial class AuditInformation : UserControl, IView
    {
        public AuditInformation()
        {
            this.InitializeComponent();
            // The end date starts at the moment the control is created, and Reset_Click restores
            // it the same way.
            ToDate.SelectedValue = DateTime.Now;
        }

        /// <summary>
        /// Field initializers run before the constructor body, so this holds whichever repository
        /// was selected when the control was created. A later change of selection in TreeModelData
        /// is not seen here.
        /// </summary>
        private Repository repository = TreeModelData.Instance.SelectedRepository;

        #region EventHandlers
        private void BindEmptyModel_Click(object sender, RoutedEventArgs e)
        {
            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            try
            {
                if (this.DataContext != null)
                {
                    // A data context of any other type makes this cast throw before the list is
                    // cleared, and the catch below only logs it.
                    AccountSettingsViewModel vm = (AccountSettingsViewModel)this.DataContext;
                    // Clearing first keeps repeated clicks from adding the three authentication
                    // types twice.
                    qc_sv_trcb2.Items.Clear();
                    qc_sv_trcb2.Items.Add(AuthenticationTypes.Anonymous);
                    qc_sv_trcb2.Items.Add(AuthenticationTypes.Secure);
                    qc_sv_trcb2.Items.Add(AuthenticationTypes.Encryption);
                    vm.ResetNewLDAPModel();
                }
            }
            catch (Exception exp)
            {
                Logger4Net.WriteException(exp);
            }

            Logger4Net.Write(LogLevel.Debug, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }
        #endregion

        #region Implementation of IView

        public IViewModel DataSource
        {
            get { return (IViewModel)DataContext; }
            set { DataContext = value; }
        }

        public void InitializeViewSource()
        {
            var datasource = new AccountSettingsViewModel();
            this.DataSource = datasource;
        }

        public void SetCurrentStep(ProgressBarItem step)
        {

        }
        #endregion

        private void GetData_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Throws when no user or type is selected; the catch logs it, clears the grid
                // and tells the user. The start date can be null after Reset.
                DataTable applogdetails = DBManager.Get_Audit_Results(repository, (qc_Users.SelectedItem as LoginUserModel).UserId, startDatetime.SelectedValue, ToDate.SelectedValue, qc_sv_trcb2.SelectedValue.ToString());

                // The returned table is bound directly, and the grid is made visible only after
                // the call succeeds.
                ResultsGrid.ItemsSource = applogdetails;
                ResultsGrid.Visibility = System.Windows.Visibility.Visible;
            }
            catch (Exception exp)
            {
                // The message is logged, the grid is cleared and the user is told.
                Logger4Net.Write(LogLevel.Error, exp.Message);
                ResultsGrid.ItemsSource = null;
                MessageBox.Show("Could not get the audit data. Check that a user and a type are selected.\n" + exp.Message, "Audit Information", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            startDatetime.SelectedValue = null;
            ToDate.SelectedValue = DateTime.Now;
            // Index 0 is the first entry in the type list, which is Anonymous once
            // BindEmptyModel_Click has filled it.
            qc_sv_trcb2.SelectedIndex = 0;

        }
    }
}
