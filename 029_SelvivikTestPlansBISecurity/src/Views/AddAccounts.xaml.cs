/*
 * Code-behind for an account-picking view bound to a SelectAccountsViewModel. InitializeViewSource
 * creates and assigns the view model, and SetCurrentStep then passes the progress step to it. Two
 * select-all check boxes set or clear Is_selected on the accounts, in the available collection or
 * the already-selected collection, whose Account_Type matches the currently selected account type.
 * The handlers read the view model from DataContext on each event, so they act on whichever one
 * was last assigned.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.ViewModel;
using Telerik.Windows.Controls;

namespace Selvivik.TestPlans.BISecurity.Views
{
    public partial class AddAccounts : UserControl,IView
    {
        #region Constructors
      
        public AddAccounts()
        {
            InitializeComponent();
        }
        #endregion
        /// <summary>
        /// Handles both checking and unchecking. A null DataContext is skipped, but any other
        /// DataContext must be a SelectAccountsViewModel. Selected_Acc_Type must be set, and the
        /// sender's IsChecked must not be null for the cast to bool to succeed.
        /// </summary>
        private void AccountsSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            SelectAccountsViewModel ViewModel =(SelectAccountsViewModel)DataContext;
            if(ViewModel!=null)
            {
                var type = ViewModel.Selected_Acc_Type.Account_Type;
                if ((bool)((CheckBox)sender).IsChecked)
                {
                    // Types are matched by their upper-cased string form, so "Admin" and "ADMIN"
                    // match. ToList fixes the set of matching accounts before any flag changes.
                    foreach (Entities.OBIEEAccounts account in ViewModel.Accounts_Collection.Where(r => r.Account_Type.ToString().ToUpper() == type.ToString().ToUpper()).ToList())
                    {
                        account.Is_selected = true;
                    }
                    
                }
                else
                {
                    foreach (Entities.OBIEEAccounts account in ViewModel.Accounts_Collection.Where(r => r.Account_Type.ToString().ToUpper() == type.ToString().ToUpper()).ToList())
                    {
                        account.Is_selected = false;
                    }
                }

            }
          

        }
        /// <summary>
        /// Same rules as the handler above, applied to Sel_Accounts_Collection instead of
        /// Accounts_Collection.
        /// </summary>
        private void SelectedAccountsSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            SelectAccountsViewModel ViewModel =(SelectAccountsViewModel)DataContext;
            if (ViewModel != null)
            {
                var type = ViewModel.Selected_Acc_Type.Account_Type;
                if ((bool)((CheckBox)sender).IsChecked)
                {
                    foreach (Entities.OBIEEAccounts account in ViewModel.Sel_Accounts_Collection.Where(r => r.Account_Type.ToString().ToUpper() == type.ToString().ToUpper()).ToList())
                    {
                        account.Is_selected = true;
                    }

                }
                else
                {
                    foreach (Entities.OBIEEAccounts account in ViewModel.Sel_Accounts_Collection.Where(r => r.Account_Type.ToString().ToUpper() == type.ToString().ToUpper()).ToList())
                    {
                        account.Is_selected = false;
                    }
                }

            }
           
        }
        #region Implementation of IView
        public IViewModel DataSource 
        {
            get
            {
                // Returns null unless the DataContext implements IViewModel; the setter stores any
                // value, including null.
                if (this.DataContext != null && this.DataContext is IViewModel)
                    return (IViewModel)this.DataContext;
                else
                    return null;
            }

            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Each call replaces the bound view model with a new one, discarding its state.
        /// </summary>
        public void InitializeViewSource() 
            {
                var ViewModel = new SelectAccountsViewModel();         
                DataSource = ViewModel;
            }
        /// <summary>
        /// Does nothing until a view model is bound; a bound IViewModel that is not a
        /// SelectAccountsViewModel makes the cast throw.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem currentStep)
        {
            if (DataSource != null && DataSource is IViewModel)
            {
                var Viewmodel = (SelectAccountsViewModel)(IViewModel)DataSource;
                Viewmodel.CurrentStep = currentStep;
            }
        }
            #endregion

        private void RadButton_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
