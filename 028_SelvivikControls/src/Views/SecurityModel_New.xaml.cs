/*
 * Code-behind for a wizard that builds a security model through SecurityMode_New_ViewModel. Next
 * and Back buttons run the view model's navigation commands. On a later dispatcher turn they move
 * the RadWizard to the page matching CurrentStep and echo the page index back. The role combo box
 * follows the user being edited: it is filled from the user's comma-separated Roles on edit,
 * written back as text on save, and cleared on cancel. SetCurrentStep hands the step to the view
 * model and returns to the first page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Selvivik.Entities;
using Selvivik.Controls.ViewModel;
using Telerik.Windows.Controls.Wizard;
using Selvivik.Common.Logging;
using Selvivik.Controls;
using Telerik.Windows.Controls;
using Path = System.IO.Path;

namespace Selvivik.Controls.Views
{
    /// <summary>
    /// Interaction logic for SecurityModel_New.xaml
    /// </summary>
    public partial class SecurityModel_New : UserControl, IView
    {
        public SecurityModel_New()
        {
            InitializeComponent(); 
            // The wizard starts on the first page whatever the markup selects.
            radWizard.SelectedPageIndex = 0;
        }

        #region IView Members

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
            this.DataContext = new SecurityMode_New_ViewModel();
        }

        /// <summary>
        /// Nothing happens until a DataSource is set, so InitializeViewSource or the DataSource
        /// setter must run first.
        /// </summary>
        public void SetCurrentStep(ProgressBarItem step)
        {
            if(DataSource != null && DataSource != null)
            {
                SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)DataSource;
                viewModel.Current_Parameters = step;
                this.radWizard.SelectedPageIndex = 0;
                return;
            }

        }

        #endregion

        #region Handlers

        private void wizard_Completed(object sender, WizardCompletedEventArgs e)
        {
          
        }
        /// <summary>
        /// The button's CommandParameter is passed as a string, or as an empty string when absent.
        /// </summary>
        private void RadWizard_Next(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)this.DataContext;
            if (((RadButton)(sender as RadButton)).CommandParameter != null)
            {
                string parameter = ((RadButton)(sender as RadButton)).CommandParameter.ToString();
                viewModel.NextCommand.Execute(parameter);
            }
            else
            {
                viewModel.NextCommand.Execute("");
            }

            // The page change is queued with BeginInvoke, so it runs after the current handler and
            // pending dispatcher work. CurrentStep.Id is one-based, so Id 2 selects
            // WizardPages[1].
            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                this.radWizard.SelectedPage = this.radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                viewModel.Radwizard_selectedpageindex = this.radWizard.SelectedPage.Index;
            }));
        }

        /// <summary>
        /// Mirrors RadWizard_Next but uses BackCommand, with the same one-based Id to page mapping.
        /// </summary>
        private void Back_Click(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)this.DataContext;

            if (((RadButton)(sender as RadButton)).CommandParameter != null)
            {
                string parameter = ((RadButton)(sender as RadButton)).CommandParameter.ToString();
                viewModel.BackCommand.Execute(parameter);
            }
            else
            {
                viewModel.BackCommand.Execute("");
            }

            this.Dispatcher.BeginInvoke(new Action(delegate
            {
                this.radWizard.SelectedPage = this.radWizard.WizardPages[viewModel.CurrentStep.Id - 1];
                viewModel.Radwizard_selectedpageindex = this.radWizard.SelectedPage.Index;
            }));
        }

        /// <summary>
        /// Jumps straight to the second wizard page without running any view model command.
        /// </summary>
        private void AdditionalDetails_Click(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)this.DataContext;
            var target = this.radWizard.WizardPages[1];

            if (target != null)
            {
                radWizard.SelectedPage = target;
            }
        }

        private void OnComboBoxLoaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Clearing the text does not call SearchUser, so the last search result stays until new
        /// text is typed.
        /// </summary>
        private void searchUserText_TextChanged(object sender, TextChangedEventArgs e)
        {
            SecurityMode_New_ViewModel vm = (SecurityMode_New_ViewModel)DataContext;
            if (vm != null)
            {
                RadWatermarkTextBox rwt = ((RadWatermarkTextBox)sender);
                if (!string.IsNullOrEmpty(rwt.CurrentText))
                {
                    vm.SearchUser(rwt.CurrentText);
                }
            }

        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)DataContext;
            viewModel.CloseCommand.Execute("");
        }

        private void Users_Save_Click(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)DataContext;
            // The combo box's selection box content, as text, becomes the user's Roles string
            // before the save command runs.
            viewModel.UserandRoles.Roles = radComboBox.SelectionBoxItem.ToString();
            viewModel.SaveUser_ClickCommand.Execute("");
            
            // An empty UserName after saving clears the role selection for the next entry.
            if(string.IsNullOrEmpty(viewModel.UserandRoles.UserName))
            {
                radComboBox.UnselectAll();
            }
        }
        /// <summary>
        /// Roles is split on commas, and each trimmed name selects the first combo item whose
        /// RoleName matches exactly. For example, "Admin, Viewer" selects the items named Admin and
        /// Viewer, and names with no match are skipped.
        /// </summary>
        private void EditUser_Action(object sender, RoutedEventArgs e)
        {
            try
            {
                // The previous selection is cleared first, so only this user's roles end up
                // selected.
                radComboBox.UnselectAll();
                SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)DataContext;
                UserandRoles userandRoles = (UserandRoles)((RadButton)(sender as RadButton)).CommandParameter;
                String[] roles = userandRoles.Roles.Split(',');
            
                foreach(String str in roles)
                {
                    foreach (object ob in radComboBox.Items)
                    {
                        Roles rs = (Roles)ob;
                        if (rs.RoleName.Equals(str.Trim()))
                        {
                            radComboBox.SelectedItems.Add(ob);
                            break;
                        }
                    }
                }

                // The edit command runs after the selection is set. Any failure in this handler is
                // logged and not rethrown.
                viewModel.EditUserCommand.Execute(userandRoles);
            }
            catch (Exception ep)
            {
                Logger4Net.WriteException(ep);
               
            }

        }
        /// <summary>
        /// Clears the role selection before the view model's cancel command runs.
        /// </summary>
        private void Users_Cancel_Click(object sender, RoutedEventArgs e)
        {
            SecurityMode_New_ViewModel viewModel = (SecurityMode_New_ViewModel)DataContext;
            radComboBox.UnselectAll();
            viewModel.User_cancel_Command.Execute("");
        }
        #endregion

    }
}
