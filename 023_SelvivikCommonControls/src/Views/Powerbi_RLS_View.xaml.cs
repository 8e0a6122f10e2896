/*
 * A WPF dialog that lets the user switch row-level security on or off and pick a security model, a
 * user within that model and that user's roles. The constructor loads the models and preselects
 * either the first one or the one whose Id matches the given id. It then ticks roles from a
 * comma-separated role string. Changing the model refills the user list, and changing the user
 * re-ticks the roles. Saving copies the choices into the public fields for the caller to read once
 * the window closes; cancelling leaves ReportsSave false.
 */
using Selvivik.Common.Logging;
using Selvivik.Entities;
using Selvivik.Lib;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.CommonControls.Views
{
    /// <summary>
    /// Interaction logic for Powerbi_RLS_View.xaml
    /// </summary>
    public partial class Powerbi_RLS_View : Window
    {
        /// <summary>
        /// Only the save button sets this to true, so a false value tells the caller to ignore the
        /// other result fields.
        /// </summary>
        public bool ReportsSave = false;
        RLS_PowerBI_ModelCollection SecurityPowerbiCollection;
        /// <summary>
        /// A value of 0 selects the first model; any other value is matched against the model Ids,
        /// and if none match, no model is preselected.
        /// </summary>
        int? Security_Model_Id;
        public bool Apply_RLS = false;
        public RLS_PowerBI_Model Selected_SecurityModel;
        bool EnableSecurityModel;
        /// <summary>
        /// The incoming user; when its UserName is set, its saved roles and name drive which roles
        /// and user are preselected.
        /// </summary>
        public UserandRoles UserandRoles;
        /// <summary>
        /// The saved result: role text and user name, both empty strings when row-level security is
        /// off.
        /// </summary>
        public UserandRoles Selected_UserandRoles;

        public Powerbi_RLS_View(RLS_PowerBI_ModelCollection SecurityPowerbiCollection, int? Security_Model_Id, UserandRoles userandRoles, bool Apply_rls)
        {
            try
            {
                InitializeComponent();
    


                Owner = Application.Current.MainWindow;
                UserandRoles = new UserandRoles();
                Selected_UserandRoles = new UserandRoles();
                this.SecurityPowerbiCollection = SecurityPowerbiCollection;
                this.Security_Model_Id = Security_Model_Id;
                UserandRoles = userandRoles;
                Apply_RLS = Apply_rls;
                Security.ItemsSource = SecurityPowerbiCollection;
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
            // An empty collection skips all preselection, leaving the checkbox and combos as the
            // markup defines them.
            if(SecurityPowerbiCollection.Count>0)
            {
                if(Security_Model_Id==0)
                {
                    try
                    {
                        chk_rls.IsChecked = Apply_RLS;
                        // Comparing the string form to "TRUE" treats a null IsChecked as unticked,
                        // because a null bool? prints as an empty string.
                        if (chk_rls.IsChecked.ToString().ToUpper() == "TRUE")
                        {
                            Security.IsEnabled = true;
                            User.IsEnabled = true;
                            radComboBox.IsEnabled = true;
                        }
                        else
                        {
                            Security.IsEnabled = false;
                            User.IsEnabled = false;
                            radComboBox.IsEnabled = false;
                        }
                        // For id 0 the first model, its user list and its first user are set
                        // explicitly before the roles are ticked.
                        Security.SelectedItem = SecurityPowerbiCollection[0];
                        User.ItemsSource = SecurityPowerbiCollection[0].UsersList;
                        User.SelectedItem = SecurityPowerbiCollection[0].UsersList.FirstOrDefault();
                        Select_Roles(SecurityPowerbiCollection[0]);
                    }
                    catch (Exception ex) { Logger4Net.WriteException(ex); }
                }
                else if(SecurityPowerbiCollection.ToList().Where(p => p.Id.Equals(Security_Model_Id)).Count() > 0)
                {
                    try
                    {
                        chk_rls.IsChecked = Apply_RLS;
                        Security.SelectedItem = SecurityPowerbiCollection.ToList().Where(p => p.Id.Equals(Security_Model_Id)).FirstOrDefault();
                        Select_Roles(Security.SelectedItem as RLS_PowerBI_Model);
                    }
                    catch (Exception ex) { Logger4Net.WriteException(ex); }
                }
            }
        }

        public Powerbi_RLS_View()
        {

        }

        /// <summary>
        /// Binds the model's roles to the multi-select combo and ticks each named role. The names
        /// come from the incoming UserandRoles when it has a user name, otherwise from the selected
        /// user. For example, "Sales, Admin" splits into "Sales" and " Admin", which is trimmed to
        /// "Admin". Matching is case-sensitive, and names with no matching role are skipped.
        /// </summary>
        private void Select_Roles(RLS_PowerBI_Model SecurityPowerbiModel)
        {
            try
            {
                radComboBox.UnselectAll();
                radComboBox.ItemsSource = SecurityPowerbiModel.Roles;
                String[] RoleModels = new string[] { "" };
                if (!String.IsNullOrEmpty(UserandRoles.UserName))
                {
                    RoleModels = UserandRoles.Roles.Split(',');
                }
                else
                {
                    try
                    {
                        // With no user selected the cast gives null, and the exception is
                        // swallowed so the default list is used.
                        RoleModels = (User.SelectedItem as UserandRoles).Roles.Split(',');
                    }
                    catch { }
                }
                foreach (String RM in RoleModels)
                {
                    foreach (var item in radComboBox.Items)
                    {
                        // The break below stops at the first role with that name, so each name
                        // adds at most one selected item.
                        Roles RoleModel = (Roles)item;
                        if (RoleModel.RoleName.Equals(RM.Trim()))
                        {
                            radComboBox.SelectedItems.Add(item);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        private void OnComboBoxLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Re-ticks roles from the newly selected user and ignores the incoming UserandRoles. If
        /// the model or user is null, the exception is only logged.
        /// </summary>
        private void User_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                radComboBox.UnselectAll();
                radComboBox.ItemsSource = (Security.SelectedItem as RLS_PowerBI_Model).Roles;
                String[] RoleModels = (User.SelectedItem as UserandRoles).Roles.Split(',');
                foreach (String RM in RoleModels)
                {
                    foreach (var item in radComboBox.Items)
                    {
                        Roles RoleModel = (Roles)item;
                        if (RoleModel.RoleName.Equals(RM.Trim()))
                        {
                            radComboBox.SelectedItems.Add(item);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Fills the result fields from the current controls and closes the window; the caller
        /// reads them afterwards.
        /// </summary>
        private void btnSaveRLS_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Selected_UserandRoles = new UserandRoles();
                if (chk_rls.IsChecked.ToString().ToUpper() == "TRUE")
                {
                    Selected_UserandRoles = new UserandRoles();
                    // The role text is the content of the combo's selection box, not a list
                    // rebuilt from SelectedItems.
                    Selected_UserandRoles.Roles = radComboBox.SelectionBoxItem.ToString();
                    Selected_UserandRoles.UserName = (User.SelectedItem as UserandRoles).UserName.ToString();
                    Selected_SecurityModel = new RLS_PowerBI_Model();
                    Selected_SecurityModel = Security.SelectedItem as RLS_PowerBI_Model;
                    Apply_RLS = true;
                }
                else
                {
                    // When the checkbox is not ticked, the results are cleared to empty strings
                    // and a null model.
                    Selected_UserandRoles.Roles = string.Empty;
                    Selected_UserandRoles.UserName = string.Empty;
                    Selected_SecurityModel = null;
                    Apply_RLS = false;
                }
                // This is set only after the results are filled; if any step above throws, the
                // catch logs it and the window stays open.
                ReportsSave = true;
                Close();
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Closes without changing the result fields apart from setting ReportsSave to false.
        /// </summary>
        private void btnSaveRLS_Cancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ReportsSave = false;
                Close();
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Refills the user list for the newly picked model and preselects a user in it.
        /// </summary>
        private void SecurityModel_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                User.ItemsSource = (Security.SelectedItem as RLS_PowerBI_Model).UsersList;
                if (UserandRoles != null && !(String.IsNullOrEmpty(UserandRoles.UserName)))
                {
                    // The user is looked up in the newly picked model. If that model has no user
                    // with the saved name, its first user is selected.
                    var modelUsers = (Security.SelectedItem as RLS_PowerBI_Model).UsersList.ToList();
                    var SelectedUser = modelUsers.Where(p => p.UserName.Equals(UserandRoles.UserName)).FirstOrDefault();
                    User.SelectedItem = SelectedUser ?? modelUsers.FirstOrDefault();
                }
                else
                {
                    // With no saved user, the model's first user is chosen, or nothing if its list
                    // is empty.
                    User.SelectedItem = (Security.SelectedItem as RLS_PowerBI_Model).UsersList.FirstOrDefault();
                }
            }
            catch (Exception ex) { Logger4Net.WriteException(ex); }
        }

        /// <summary>
        /// Enables or disables the model, user and role combos together, following the checkbox
        /// state.
        /// </summary>
        private void CheckBox_Checked_Child(object sender, RoutedEventArgs e)
        {
            CheckBox chkbx = sender as CheckBox;
            if (chkbx.IsChecked.ToString().ToUpper() == "TRUE")
            {
                Security.IsEnabled = true;
                User.IsEnabled = true;
                radComboBox.IsEnabled = true;
            }
            else
            {
                Security.IsEnabled = false;
                User.IsEnabled = false;
                radComboBox.IsEnabled = false;
            }
        }
    }
}
