/*
 * Code-behind for a two-page connection wizard that edits the DBConnection of a
 * DB_New_ConnViewModel held as DataContext. The SID and Service checkboxes keep SID_IsSelected and
 * Service_IsSelected opposite: checking one box sets its flag and clears the other, and unchecking
 * it does the reverse. The password box and the database combo write straight into DBConnection.
 * Next, Back and AdditionalDetails move radWizard between page 0 and page 1. Handlers cast
 * DataContext without checking it, so InitializeViewSource or the DataSource setter must supply a
 * DB_New_ConnViewModel before the user acts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using Telerik.Windows.Data;
using Telerik.Windows.Controls;

using Selvivik.Entities;
using Selvivik.Controls.ViewModel;
using Selvivik.Common;
using Selvivik.Common.Logging;
using Selvivik.Data;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for DB_Conn_New.xaml
    /// </summary>
    public partial class DB_Conn_New : UserControl, IView
    {

        #region Constructors

        public DB_Conn_New()
        {
            InitializeComponent();
        }
        #endregion

        #region Remaining UI code

        /// <summary>
        /// Checking SID marks SID and clears Service; chbx_Server_Checked is its mirror image.
        /// </summary>
        private void chbx_SID_Checked(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            ViewModel.DBConnection.SID_IsSelected = true;
            ViewModel.DBConnection.Service_IsSelected = false;
        }
        private void chbx_Server_Checked(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            ViewModel.DBConnection.SID_IsSelected = false;
            ViewModel.DBConnection.Service_IsSelected = true;
        }
        /// <summary>
        /// Unchecking SID falls back to Service, so after either checkbox changes, exactly one of
        /// the two flags is true.
        /// </summary>
        private void chbx_SID_Unchecked(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            ViewModel.DBConnection.SID_IsSelected = false;
            ViewModel.DBConnection.Service_IsSelected = true;

        }
        private void chbx_Server_UnChecked(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            ViewModel.DBConnection.SID_IsSelected = true;
            ViewModel.DBConnection.Service_IsSelected = false;
        }

        /// <summary>
        /// PasswordBox.Password is not a dependency property and cannot be bound, so each keystroke
        /// copies the whole password into the view model.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((DB_New_ConnViewModel)DataContext).DBConnection.Password = ((PasswordBox)sender).Password;
        }

        private void databaselist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            RadComboBox comboBox = (RadComboBox)sender;
            // Only Snowflake connections take the chosen database as Owner_Name; for other types,
            // or with nothing selected, Owner_Name is left as it was.
            if(comboBox!=null && comboBox.SelectedValue != null && ViewModel.DBConnection.DBType_Connection == SupportedDBType_Connection.SnowFlake)
            {
                ViewModel.DBConnection.Owner_Name= comboBox.SelectedValue.ToString();
            }
        }
        #endregion

        #region IView Interface

        /// <summary>
        /// Exposes DataContext as IViewModel; a null DataContext reads back as null, and the setter
        /// accepts any view model.
        /// </summary>
        public IViewModel DataSource
        {
            get
            {
                return (IViewModel)this.DataContext;
            }
            set
            {
                this.DataContext = value;
            }
        }

        public void InitializeViewSource()
        {
            // Replaces any existing DataContext with a new, empty view model.
            this.DataContext = new DB_New_ConnViewModel();
        }
        public void SetCurrentStep(ProgressBarItem step)
        {
            // DataSource only re-reads DataContext, so the second test adds nothing; a non-null
            // IViewModel of another type would fail the cast below.
            if (this.DataContext != null && this.DataSource != null)
            {
                DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataSource;
                ViewModel.Current_Parameters = step;
            }
        }
        private void wizard_Completed(object sender, Telerik.Windows.Controls.Wizard.WizardCompletedEventArgs e)
        {
            
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            // Next jumps to the second page only for ETL-model connections; otherwise this handler
            // leaves the selected page unchanged.
            WizardPage wizardPage = radWizard.WizardPages[1];
            if(wizardPage!=null && ViewModel.DBConnection.IsETLModel)
            {
                radWizard.SelectedPage = wizardPage;
            }
            // Stores whichever page is now selected, so the view model's index follows the jump.
            ViewModel.Wizard_CurrentPageIndex = radWizard.SelectedPage.Index;
        }
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            // Back always returns to the first page, whatever page is selected.
            WizardPage wizardPage = radWizard.WizardPages[0];
            if (wizardPage != null)
            {
                radWizard.SelectedPage = wizardPage;
            }
            ViewModel.Wizard_CurrentPageIndex = radWizard.SelectedPage.Index;
        }
        
        /// <summary>
        /// Unlike Next, this jump ignores IsETLModel and does not update Wizard_CurrentPageIndex.
        /// </summary>
        private void AdditionalDetails_Click(object sender, RoutedEventArgs e)
        {
            DB_New_ConnViewModel ViewModel = (DB_New_ConnViewModel)this.DataContext;
            WizardPage wizardPage = radWizard.WizardPages[1];
            if (wizardPage != null)
            {
                radWizard.SelectedPage = wizardPage;
            }
        }

        #endregion
    }
}
