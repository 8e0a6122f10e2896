/*
 * Backs the admin options screen. A fixed list of page names drives CurrentStep, and the user,
 * group, ALM and LDAP pages read and write the selected repository through DBManager.
 * OnViewModelLoaded fills the four lists from TreeModelData's selected repository and login. Each
 * page edits a New* form object, and its Save command checks the form, inserts when the id is 0 or
 * else updates, then reloads the list and resets the form. Failures are logged, and their text
 * goes to the page's message property instead of propagating.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Selvivik.Common.Command;
using Selvivik.Common.Logging;
using Selvivik.Controls.Model;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Admin options: the list of pages; choosing one makes it the step AdminOptionsBehaviour shows.
    /// </summary>
    public class AccountSettingsViewModel : SelvivikViewModelBase, IViewModel
    {
        /// <summary>
        /// Backing field of SelectedOption; its setter also derives _currentStep from it.
        /// </summary>
        AccountSettingsOptions _selectedOption;
        ProgressBarItem _currentStep;

        /// <summary>
        /// Builds the page list and selects the first page, so a fresh view model already has a
        /// CurrentStep ("My Account").
        /// </summary>
        public AccountSettingsViewModel()
        {
            Options = new ObservableCollection<AccountSettingsOptions>();
            // The order of these names is the order of the list. The icon key is the option text
            // itself, so an icon lookup must use these exact strings.
            foreach (string option in new[] { "My Account", "Manage BI Validator Groups", "Manage Users", "Manage ALM Connections",
                "Manage Password Vaults", "Manage Active Directory Connections", "SMTP Settings", "Manage Server",
                "Manage MicroStrategy Server", "License Information", "Select BI Tools", "Config Settings", "Security", "Email Templates" })
                Options.Add(new AccountSettingsOptions { Option = option, Icon = option });
            // Going through the property rather than the field makes the setter raise the change
            // and create the first CurrentStep.
            SelectedOption = Options[0];
        }

        public ObservableCollection<AccountSettingsOptions> Options { get; private set; }

        public AccountSettingsOptions SelectedOption
        {
            get { return _selectedOption; }
            set
            {
                _selectedOption = value;
                OnPropertyChanged(() => SelectedOption);
                // Setting null clears the selection but keeps the previous CurrentStep, so the
                // page last shown stays.
                if (value != null)
                    CurrentStep = new ProgressBarItem { Text = value.Option };
            }
        }

        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Loads the repository's users, groups, ALM and LDAP connections for the Manage Users, Manage Groups,
        /// Manage ALM Connections and Manage Active Directory Connections pages.
        /// </summary>
        public void OnViewModelLoaded()
        {
            // Each list is assigned through its property, so the bound pages refresh. If one call
            // throws, the lists already read keep their new contents and the rest keep their old
            // ones.
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                Users = DBManager.GetLoginUsers(repository);
                Groups = DBManager.GetAllGroups(repository);
                AlmConnections = DBManager.GetAlmConnections(repository, TreeModelData.Instance.LoginCredentials);
                LdapConnections = DBManager.GetLdapConnections(repository, TreeModelData.Instance.LoginCredentials);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Rereads all four lists; no form or message is touched.
        /// </summary>
        public void RefreshModelLoaded()
        {
            OnViewModelLoaded();
        }

        #region Users, groups, ALM and LDAP connections

        /// <summary>
        /// The lists start empty rather than null, so bindings and the Groups loops in the reset
        /// and edit methods work before OnViewModelLoaded runs.
        /// </summary>
        LoginUsersModelCollection _users = new LoginUsersModelCollection();
        AccessGroupsModelCollection _groups = new AccessGroupsModelCollection();
        AlmConnectionModelCollection _almConnections = new AlmConnectionModelCollection();
        LdapConnectionModelCollection _ldapConnections = new LdapConnectionModelCollection();
        /// <summary>
        /// Form objects for the add/edit panes. An id of 0 marks a record not yet stored, which is
        /// the case the Save methods insert.
        /// </summary>
        LoginUserModel _newUser = new LoginUserModel();
        AccessGroupsModel _newGroup = new AccessGroupsModel();
        ALMConnectionModel _newAlm = new ALMConnectionModel();
        LdapConnectionModel _newLdap = new LdapConnectionModel();
        string _userMessage = string.Empty;
        string _groupMessage = string.Empty;

        public LoginUsersModelCollection Users { get { return _users; } set { _users = value; OnPropertyChanged(() => Users); } }

        public AccessGroupsModelCollection Groups { get { return _groups; } set { _groups = value; OnPropertyChanged(() => Groups); } }

        public AlmConnectionModelCollection AlmConnections { get { return _almConnections; } set { _almConnections = value; OnPropertyChanged(() => AlmConnections); } }

        public LdapConnectionModelCollection LdapConnections { get { return _ldapConnections; } set { _ldapConnections = value; OnPropertyChanged(() => LdapConnections); } }

        /// <summary>The user being added or edited; its AccessGroups are the groups ticked for it.</summary>
        public LoginUserModel NewUser { get { return _newUser; } set { _newUser = value; OnPropertyChanged(() => NewUser); } }

        public AccessGroupsModel NewGroup { get { return _newGroup; } set { _newGroup = value; OnPropertyChanged(() => NewGroup); } }

        public ALMConnectionModel NewAlm { get { return _newAlm; } set { _newAlm = value; OnPropertyChanged(() => NewAlm); } }

        /// <summary>
        /// LdapAuthType is derived from NewLdap, so replacing the form object must also refresh
        /// that binding.
        /// </summary>
        public LdapConnectionModel NewLdap { get { return _newLdap; } set { _newLdap = value; OnPropertyChanged(() => NewLdap); OnPropertyChanged(() => LdapAuthType); } }

        /// <summary>NewLdap's AuthType as the System.DirectoryServices value the LDAP page lists (the same number is stored).</summary>
        public System.DirectoryServices.AuthenticationTypes LdapAuthType { get { return (System.DirectoryServices.AuthenticationTypes)NewLdap.AuthType; } set { NewLdap.AuthType = (AuthenticationTypes)value; } }

        public string UserMessage { get { return _userMessage; } set { _userMessage = value; OnPropertyChanged(() => UserMessage); } }

        public string GroupMessage { get { return _groupMessage; } set { _groupMessage = value; OnPropertyChanged(() => GroupMessage); } }

        public void ResetNewUserModel()
        {
            // The group ticks live on the shared Groups items rather than on the user, so a new
            // form must untick all of them. UserMessage is left as it is.
            NewUser = new LoginUserModel();
            foreach (var group in Groups)
                group.IsSelected = false;
        }

        public void ResetNewGroupModel()
        {
            NewGroup = new AccessGroupsModel();
            // Clearing the message here is why SaveGroup sets "Group saved." only after the reset.
            GroupMessage = string.Empty;
        }

        public void ResetNewAlmModel()
        {
            NewAlm = new ALMConnectionModel();
        }

        public void ResetNewLDAPModel()
        {
            NewLdap = new LdapConnectionModel();
        }

        /// <summary>Takes a listed user into the form for editing, with its groups ticked.</summary>
        public ICommand EditUserCommand { get { return new DelegateCommand(o => EditUser(o as LoginUserModel)); } }

        /// <summary>
        /// Each command getter builds a new DelegateCommand on every read.
        /// </summary>
        public ICommand SaveUserCommand { get { return new DelegateCommand(SaveUser); } }

        public ICommand DeleteUserCommand { get { return new DelegateCommand(o => DeleteUser(o as LoginUserModel)); } }

        /// <summary>
        /// The group form gets a copy, so typing in it leaves the listed group unchanged until it
        /// is saved and the list reloaded.
        /// </summary>
        public ICommand EditGroupCommand { get { return new DelegateCommand(o => { if (o is AccessGroupsModel g) NewGroup = new AccessGroupsModel { GroupId = g.GroupId, GroupName = g.GroupName }; }); } }

        public ICommand SaveGroupCommand { get { return new DelegateCommand(SaveGroup); } }

        public ICommand DeleteGroupCommand { get { return new DelegateCommand(o => DeleteGroup(o as AccessGroupsModel)); } }

        /// <summary>
        /// Unlike groups, the ALM form is the listed object itself, so edits show in the list at
        /// once, even before saving.
        /// </summary>
        public ICommand EditAlmCommand { get { return new DelegateCommand(o => { if (o is ALMConnectionModel a) NewAlm = a; }); } }

        public ICommand SaveAlmCommand { get { return new DelegateCommand(SaveAlm); } }

        public ICommand DeleteAlmCommand { get { return new DelegateCommand(o => DeleteAlm(o as ALMConnectionModel)); } }

        /// <summary>
        /// The LDAP form is likewise the listed object. The NewLdap setter also refreshes
        /// LdapAuthType for it.
        /// </summary>
        public ICommand EditLdapCommand { get { return new DelegateCommand(o => { if (o is LdapConnectionModel l) NewLdap = l; }); } }

        public ICommand SaveLdapCommand { get { return new DelegateCommand(SaveLdap); } }

        public ICommand DeleteLdapCommand { get { return new DelegateCommand(o => DeleteLdap(o as LdapConnectionModel)); } }

        private void EditUser(LoginUserModel user)
        {
            if (user == null)
                return;
            try
            {
                // The return value is not used: the user's AccessGroups are read right after this
                // call to set the ticks.
                DBManager.GetUserGroups(TreeModelData.Instance.SelectedRepository, user);
                // Ticks are matched by GroupId. For example, with groups 1, 2 and 3 and a user in
                // group 2 only, just group 2 ends up ticked. A user with null AccessGroups gets
                // every group unticked.
                foreach (var group in Groups)
                    group.IsSelected = user.AccessGroups != null && user.AccessGroups.Any(g => g.GroupId == group.GroupId);
                // An unchanged password is stored again as it is.
                user.ConfrimPassword = user.LoginPassword;
                NewUser = user;
                UserMessage = string.Empty;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                UserMessage = ex.Message;
            }
        }

        /// <summary>
        /// A new user (UserId 0) is inserted, a listed one updated; then its group mapping is written anew
        /// from the ticked groups.
        /// </summary>
        private void SaveUser()
        {
            // Works on the form object itself, so on any failure the entered values stay in the
            // form for correction.
            LoginUserModel user = NewUser;
            if (string.IsNullOrWhiteSpace(user.LoginUserName))
            {
                UserMessage = "Enter the user name.";
                return;
            }
            // LDAP users skip the password check entirely; others need a non-empty password equal
            // to its confirmation.
            if (!user.IsLDAPUser && (string.IsNullOrEmpty(user.LoginPassword) || user.LoginPassword != user.ConfrimPassword))
            {
                UserMessage = "Enter the password twice, the same both times.";
                return;
            }
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                // The mapping written at the end is built from the ticks before the user row is
                // saved.
                user.AccessGroups = new AccessGroupsModelCollection(Groups.Where(g => g.IsSelected).ToList());
                if (user.UserId == 0)
                {
                    DBManager.SaveLoginUsers(repository, user);
                }
                else
                {
                    // For an existing user, the old group mapping is removed after the update, so
                    // the insert below replaces it rather than adding to it. A new user has no
                    // mapping to remove.
                    DBManager.UpdateLoginCredentials(repository, user);
                    DBManager.DeleteUserGroupMapping(repository, user);
                }
                DBManager.SaveUserAccessGroups(repository, user);
                // The list is reloaded from the repository rather than patched, so a newly
                // inserted user shows with the id the repository gave it.
                Users = DBManager.GetLoginUsers(repository);
                // The reset leaves UserMessage alone, so the message set next is the one shown.
                ResetNewUserModel();
                UserMessage = "User saved.";
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                UserMessage = ex.Message;
            }
        }

        /// <summary>The first user, admin (CanErase false), is never deleted.</summary>
        private void DeleteUser(LoginUserModel user)
        {
            if (user == null || !user.CanErase)
                return;
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                // The user's group mapping is removed before the user row itself.
                DBManager.DeleteUserGroupMapping(repository, user);
                DBManager.DeleteUserMapping(repository, user);
                // Removing from the in-memory list only finds the entry when the command parameter
                // is the listed object itself; the list is not reloaded.
                Users.Remove(user);
                UserMessage = "User deleted.";
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                UserMessage = ex.Message;
            }
        }

        /// <summary>A group name that is already taken is refused; a new group is inserted, a listed one renamed.</summary>
        private void SaveGroup()
        {
            AccessGroupsModel group = NewGroup;
            if (string.IsNullOrWhiteSpace(group.GroupName))
            {
                GroupMessage = "Enter the group name.";
                return;
            }
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                // The name check runs for inserts and renames alike; on a match nothing is written
                // and the form keeps its values.
                if (DBManager.GroupExists(repository, group.GroupName))
                {
                    GroupMessage = "A group of that name exists.";
                    return;
                }
                // GroupId 0 is the new form from ResetNewGroupModel; a copy made by
                // EditGroupCommand carries the listed id and is updated instead.
                if (group.GroupId == 0)
                    DBManager.SaveGroups(repository, group);
                else
                    DBManager.UpdateGroups(repository, group);
                // Reloading replaces the Groups collection, so any ticks set for the user form are
                // not carried over.
                Groups = DBManager.GetAllGroups(repository);
                ResetNewGroupModel();
                GroupMessage = "Group saved.";
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                GroupMessage = ex.Message;
            }
        }

        /// <summary>
        /// The Administrator group (CanErase false) is never deleted. The login's groups, which the BI connection
        /// and plan pages offer for sharing, are read again, and a form holding the deleted group is cleared.
        /// </summary>
        private void DeleteGroup(AccessGroupsModel group)
        {
            if (group == null || !group.CanErase)
                return;
            try
            {
                DBManager.DeleteGroup(TreeModelData.Instance.SelectedRepository, group);
                Groups.Remove(group);
                // Clears the form only when it holds a copy of the group just deleted; an
                // unrelated edit in progress is kept.
                if (NewGroup.GroupId == group.GroupId)
                    ResetNewGroupModel();
                // Keeps the login's group list in step with the deletion, as the summary above
                // describes.
                TreeModelData.Instance.RefreshUserGroups();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                GroupMessage = ex.Message;
            }
        }

        private void SaveAlm()
        {
            // Validation and failure messages are written onto the connection object itself, not
            // into a view-model property.
            ALMConnectionModel alm = NewAlm;
            if (string.IsNullOrWhiteSpace(alm.Name) || string.IsNullOrWhiteSpace(alm.Host))
            {
                alm.Message = "Enter the connection name and host.";
                return;
            }
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                // The logged-in user's numeric id, as a string, marks who last changed the
                // connection. Created_By is set the same way, but only when the connection is
                // inserted.
                alm.Updated_By = TreeModelData.Instance.LoginCredentials.UserId.ToString();
                if (alm.Id == 0)
                {
                    alm.Created_By = alm.Updated_By;
                    DBManager.SaveAlmConnection(repository, alm);
                }
                else
                {
                    DBManager.UpdateAlmConnection(repository, alm);
                }
                // Reloaded for the same login the list was first read with, so the list shows what
                // that login may see.
                AlmConnections = DBManager.GetAlmConnections(repository, TreeModelData.Instance.LoginCredentials);
                ResetNewAlmModel();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                alm.Message = ex.Message;
            }
        }

        private void DeleteAlm(ALMConnectionModel alm)
        {
            // Deletes the connection, then removes the object from the list without a reload.
            if (alm == null)
                return;
            try
            {
                DBManager.DeleteAlmConnection(TreeModelData.Instance.SelectedRepository, alm);
                AlmConnections.Remove(alm);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                alm.Message = ex.Message;
            }
        }

        /// <summary>DBManager parses Created_By and Updated_By as user ids.</summary>
        private void SaveLdap()
        {
            LdapConnectionModel ldap = NewLdap;
            if (string.IsNullOrWhiteSpace(ldap.Name) || string.IsNullOrWhiteSpace(ldap.Host))
            {
                ldap.Message = "Enter the connection name and host.";
                return;
            }
            try
            {
                Repository repository = TreeModelData.Instance.SelectedRepository;
                // Same stamping as SaveAlm: Updated_By on every save, Created_By only when Id is
                // 0.
                ldap.Updated_By = TreeModelData.Instance.LoginCredentials.UserId.ToString();
                if (ldap.Id == 0)
                {
                    ldap.Created_By = ldap.Updated_By;
                    DBManager.SaveLDAPConnection(repository, ldap);
                }
                else
                {
                    DBManager.UpdateLDAPConnection(repository, ldap);
                }
                // After a successful save the list is reread and the form replaced by a blank one.
                // That ends the link to the listed object that EditLdapCommand set up.
                LdapConnections = DBManager.GetLdapConnections(repository, TreeModelData.Instance.LoginCredentials);
                ResetNewLDAPModel();
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ldap.Message = ex.Message;
            }
        }

        private void DeleteLdap(LdapConnectionModel ldap)
        {
            if (ldap == null)
                return;
            try
            {
                DBManager.DeleteLdapConnection(TreeModelData.Instance.SelectedRepository, ldap);
                // Relies on the command parameter being the listed instance, as for ALM
                // connections.
                LdapConnections.Remove(ldap);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                ldap.Message = ex.Message;
            }
        }

        #endregion

        public void DisposeViewModel()
        {
        }
    }
}
