/*
 * Drives a three-step wizard for creating or editing a row-level security model: basic
 * information, then roles, then users with their roles. The view binds to `SecurityModel` plus two
 * form objects, `Role` and `UserandRoles`. Role and user commands change the model's in-memory
 * `Roles` and `UsersList` collections, checking names case-insensitively. `SaveSecurityAction`
 * serializes those lists into byte fields, writes the model through `DBManager`, refreshes the
 * shared `TreeModelData` security collection and navigates back through `CloseCommand`.
 * `Current_Parameters` must be assigned before `OnViewModelLoaded` or `RefreshModelLoaded` runs,
 * because both read it to pick between editing a passed-in model and starting a new one.
 */
using Selvivik.Common.Behaviors;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Media.Animation;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;


namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Holds the wizard state between the view and the shared `TreeModelData` singleton. Its
    /// commands are created lazily and cached, so the view always binds to the same
    /// `DelegateCommand` instance.
    /// </summary>
    public class SecurityMode_New_ViewModel : ViewModelBase , IViewModel
    {
        /// <summary>
        /// Starts true, so the user form opens in add mode. `EditUserAction` sets it false, which
        /// switches `SaveUser_ClickAction` to updating the existing entry. Saving an edit,
        /// cancelling, or deleting the user being edited sets it back to true.
        /// </summary>
        private bool _IsUserEdit = true;
        public bool IsUserEdit
        {
            get
            {
                return _IsUserEdit;
            }
            set
            {
                _IsUserEdit = value;
                OnPropertyChanged(() => IsUserEdit);
            }
        }

        /// <summary>
        /// The role the user is typing into the roles form. The getter creates an empty instance on
        /// demand, so bindings never see null. `SaveRoleName_ClickAction` adds this exact instance
        /// to the model and then replaces it with a fresh one.
        /// </summary>
        private Roles _Role;
        public Roles Role
        {
            get
            {
                if (_Role == null)
                {
                    _Role = new Roles();
                }
                return _Role;
            }
            set
            {

                _Role = value;
                OnPropertyChanged(() => Role);
            }
        }

        /// <summary>
        /// The user entry bound to the user form. Like `Role`, it is created on first read, and it
        /// is replaced by a new instance after each successful add or update, so the object already
        /// stored in `UsersList` is no longer tied to the form.
        /// </summary>
        private UserandRoles _UserandRoles;
        public UserandRoles UserandRoles
        {
            get
            {
                if (_UserandRoles == null)
                {
                    _UserandRoles = new UserandRoles();
                }
                return _UserandRoles;
            }
            set
            {

                _UserandRoles = value;
                OnPropertyChanged(() => UserandRoles);
            }
        }

        /// <summary>
        /// The security model being built or edited. The lazy getter returns a blank model until
        /// `OnViewModelLoaded` or `RefreshModelLoaded` assigns one from the navigation parameters.
        /// </summary>
        private RLS_PowerBI_Model _SecurityModel;
        public RLS_PowerBI_Model SecurityModel
        {
            get
            {
                if (_SecurityModel == null)
                {
                    _SecurityModel = new RLS_PowerBI_Model();
                }
                return _SecurityModel;
            }
            set
            {

                _SecurityModel = value;
                OnPropertyChanged(() => SecurityModel);
            }
        }

        /// <summary>
        /// Set to false when an existing model is loaded, and also by `LoadWizardSteps` whenever
        /// the model already has a positive Id. It is reset to true only when a new model is
        /// created during loading.
        /// </summary>
        private bool _isNew = true;
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {

                _isNew = value;
                OnPropertyChanged(() => IsNew);
            }
        }

        /// <summary>
        /// Receives the error text from `validate_UserSave`, `Validate` and `Validate_Users_Step`.
        /// Those methods report through this property rather than a dialog, unlike the other
        /// checks, which show `RadWindow` alerts.
        /// </summary>
        private MessageModel _apiErrorMessage = new MessageModel();
        public MessageModel ApiErrorMessage
        {
            get
            {
                return _apiErrorMessage;
            }
            set
            {

                _apiErrorMessage = value;
                OnPropertyChanged(() => ApiErrorMessage);
            }
        }

        /// <summary>
        /// `LoadWizardSteps` rebuilds this collection in place with `Clear` and `Add`. The setter
        /// raises a change notification only when a different collection instance is assigned.
        /// </summary>
        private ObservableCollection<ProgressBarItem> _wizardSteps = null;
        public ObservableCollection<ProgressBarItem> WizardSteps
        {
            get
            {
                if (_wizardSteps == null)
                {
                    _wizardSteps = new ObservableCollection<ProgressBarItem>();
                }
                return _wizardSteps;
            }
            set
            {
                if (_wizardSteps != value)
                {
                    _wizardSteps = value;
                    OnPropertyChanged(() => WizardSteps);
                }
            }
        }

        /// <summary>
        /// The navigation data handed to this wizard. Its `Text` selects edit mode when it equals
        /// "SecurityModel_Edit", and its `Parameters["SecurityModel_Object"]` then carries the
        /// model to edit.
        /// </summary>
        private ProgressBarItem _Current_Parameters;
        public ProgressBarItem Current_Parameters
        {
            get
            {
                return _Current_Parameters;
            }
            set
            {

                _Current_Parameters = value;
                OnPropertyChanged(() => Current_Parameters);
            }
        }

        /// <summary>
        /// The wizard step now shown. `NextStepAction` and `BackStepAction` find neighbouring steps
        /// by adding or subtracting 1 from its `Id`.
        /// </summary>
        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {

                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }
        /// <summary>
        /// Shared busy flag for navigation. `NextStepAction` sets it while it moves between steps,
        /// and both step actions refuse to run while it is set.
        /// </summary>
        private IsBusyModel _Is_busyModel;
        public IsBusyModel Is_BusyModel
        {
            get
            {
                if (_Is_busyModel == null)
                {
                    _Is_busyModel = new IsBusyModel();
                }
                return _Is_busyModel;
            }
            set
            {

                _Is_busyModel = value;
                OnPropertyChanged(() => Is_BusyModel);
            }
        }
        /// <summary>
        /// Exposes the `TreeModelData` singleton to the view. `SaveSecurityAction` uses
        /// `TreeModelData.Instance` directly, which is the same object.
        /// </summary>
        public TreeModelData TreeData
        {
            get
            {

                return Selvivik.Data.TreeModelData.Instance;
            }
        }

        /// <summary>
        /// Reset to 0 by `RefreshModelLoaded`, so the wizard control returns to its first page when
        /// the view is reopened.
        /// </summary>
        private int _radwizard_selectedpageindex;
        public int Radwizard_selectedpageindex
        {
            get
            {

                return _radwizard_selectedpageindex;
            }
            set
            {

                _radwizard_selectedpageindex = value;
                OnPropertyChanged(() => Radwizard_selectedpageindex);
            }
        }

        private DelegateCommand _SaveSecurityCommand = null;
        private DelegateCommand _User_cancel_Command = null;
        private DelegateCommand _EditUserCommand = null;
        private DelegateCommand _DeleteUserCommand = null;
        private DelegateCommand _DeleteRoleCommand = null;
        private DelegateCommand _SaveRoleName_ClickCommand = null;
        private DelegateCommand _SaveUser_ClickCommand = null;

        public DelegateCommand SaveSecurityCommand
        {
            get
            {
                if (_SaveSecurityCommand == null)
                {
                    _SaveSecurityCommand = new DelegateCommand(SaveSecurityAction);
                }
                return _SaveSecurityCommand;
            }
        }

        public DelegateCommand User_cancel_Command
        {
            get
            {
                if (_User_cancel_Command == null)
                {
                    _User_cancel_Command = new DelegateCommand(User_cancel_Action);
                }
                return _User_cancel_Command;
            }
        }

        public DelegateCommand EditUserCommand
        {
            get
            {
                if (_EditUserCommand == null)
                {
                    _EditUserCommand = new DelegateCommand(EditUserAction);
                }
                return _EditUserCommand;
            }
        }
        public DelegateCommand DeleteUserCommand
        {
            get
            {
                if (_DeleteUserCommand == null)
                {
                    _DeleteUserCommand = new DelegateCommand(DeleteUserAction);
                }
                return _DeleteUserCommand;
            }
        }

        public DelegateCommand DeleteRoleCommand
        {
            get
            {
                if (_DeleteRoleCommand == null)
                {
                    _DeleteRoleCommand = new DelegateCommand(DeleteRoleAction);
                }
                return _DeleteRoleCommand;
            }
        }

        public DelegateCommand SaveRoleName_ClickCommand
        {
            get
            {
                if (_SaveRoleName_ClickCommand == null)
                {
                    _SaveRoleName_ClickCommand = new DelegateCommand(SaveRoleName_ClickAction);
                }
                return _SaveRoleName_ClickCommand;
            }
        }

        public DelegateCommand SaveUser_ClickCommand
        {
            get
            {
                if (_SaveUser_ClickCommand == null)
                {
                    _SaveUser_ClickCommand = new DelegateCommand(SaveUser_ClickAction);
                }
                return _SaveUser_ClickCommand;
            }
        }

        /// <summary>
        /// Abandons the user entry in progress, whether it was a new user or an edit, and returns
        /// the form to add mode. The list entry being edited is untouched, because edits copy
        /// values into the form object instead of sharing the list object.
        /// </summary>
        private void User_cancel_Action(object obj)
        {
            UserandRoles = new UserandRoles();
            IsUserEdit = true;
        }

        /// <summary>
        /// Saves the whole model. After validation, a positive `Id` selects the update path; any
        /// other `Id` selects the create path. Both paths reject a model name that another security
        /// entry already uses, ignoring case. On success they navigate away with `CloseCommand`.
        /// Exceptions are shown in an alert and logged, so the wizard stays open.
        /// </summary>
        private void SaveSecurityAction(object obj)
        {
            Repository _SelectedRepository = TreeModelData.Instance.SelectedRepository;
            // `Validate_Save` also fills the `Roles_List` and `Users_List` byte fields that the
            // database call below writes out, so it must run before either branch.
            if (!Validate_Save(SecurityModel))
            {               
                return;
            }
            if (SecurityModel.Id > 0)
            {
                try
                {
                    var powerbi_list = TreeModelData.Instance.SecurityPowerbiCollection;
                    // For an update, the model's own row is excluded by `Id`. For example,
                    // renaming model 5 to "Sales" fails only if a row with an `Id` other than 5 is
                    // already named "sales" in any casing.
                    var items = powerbi_list.Where(g => g.ModelName.Equals(SecurityModel.ModelName, StringComparison.InvariantCultureIgnoreCase) && g.Id != SecurityModel.Id).FirstOrDefault();
                    if (items != null)
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {                          
                            Content = "Security Name Already exists. Please provide unique name.",
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });   
                        return;
                    }
                    DBManager.Update_Security_RLS_PowerBI(_SelectedRepository, SecurityModel);
                    // Reloads the shared collection after the update so the tree shows the new
                    // values. `CloseCommand` reloads it once more, because the model name is
                    // non-empty at this point.
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        TreeModelData.Instance.LoadSecurityPowerbi();
                    });
                    CloseCommand.Execute("");
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    Selvivik.Common.Logging.Logger4Net.WriteException(ex);
                }
            }
            else
            {
                try
                {
                    var powerbi_list = TreeModelData.Instance.SecurityPowerbiCollection;
                    // For a new model there is no own row to exclude, so any existing name that
                    // matches, ignoring case, blocks the create.
                    var items = powerbi_list.Where(g => g.ModelName.Equals(SecurityModel.ModelName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if(items != null)
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = "Security Name Already exists. Please provide unique name.",
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });                        
                        return;
                    }
                    DBManager.CreateSecurity_RLS_PowerBI(_SelectedRepository, SecurityModel);

                    // The model is added to the shared collection and the wizard closed only when
                    // `Id` is positive after the create call. Otherwise the method ends with no
                    // alert and the wizard stays open.
                    if (SecurityModel.Id > 0)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            TreeModelData.Instance.SecurityPowerbiCollection.Add(SecurityModel);
                        });
                        CloseCommand.Execute("");
                    }
                }
                catch (Exception ex)
                {
                    ApplicationDispatcher.Instance.Dispatch(() =>
                    {
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = ex.Message,
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                    });
                    Logger4Net.WriteException(ex);
                }
            }
        }

        /// <summary>
        /// Loads a list entry into the form for editing by copying its name, email and roles into
        /// the existing `UserandRoles` object. Because the list entry is not shared with the form,
        /// typing in the form does not change the list until `SaveUser_ClickAction` writes the
        /// values back.
        /// </summary>
        private void EditUserAction(object obj)
        {
            try
            {
                if (obj is UserandRoles)
                {
                    UserandRoles.UserName = (obj as UserandRoles).UserName;
                    UserandRoles.Email = (obj as UserandRoles).Email;
                    UserandRoles.Roles = (obj as UserandRoles).Roles;
                    IsUserEdit = false;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Removes the given user from the model's `UsersList`, with no confirmation, and shows a
        /// success alert. If that user is the one loaded in the form (names compared ignoring
        /// case), the form is cleared and returned to add mode so it no longer points at the
        /// removed entry.
        /// </summary>
        private void DeleteUserAction(object obj)
        {
            try
            {
                if (obj is UserandRoles)
                {
                    SecurityModel.UsersList.Remove(obj as UserandRoles);
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "User deleted successfully.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    if ((obj as UserandRoles).UserName.Equals(UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        UserandRoles = new UserandRoles();
                        IsUserEdit = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds or updates a user depending on `IsUserEdit`, after the required-field check in
        /// `validate_UserSave`. Exceptions are only logged, so a failing save leaves the form as it
        /// was and shows nothing.
        /// </summary>
        private void SaveUser_ClickAction(object obj)
        {
            try
            {
                if (validate_UserSave())
                {
                    if (IsUserEdit)
                    {
                        // A new user is rejected if any existing name equals the typed name. This
                        // test is case-insensitive, like the lookup in the edit branch.
                        if (SecurityModel.UsersList.Where(p => p.UserName.Equals(UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                        {
                            RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                            {                    
                                Content = "User already exists.",
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            return;
                        }
                        SecurityModel.UsersList.Add(UserandRoles);
                        // `UsersList` is changed in place, so this notification re-raises the
                        // model property for bindings that read it.
                        OnPropertyChanged(() => SecurityModel);
                        UserandRoles = new UserandRoles();
                    }
                    else
                    {
                        // In update mode the entry being edited already matches its own name once,
                        // so only a count above 1 means another user shares the name. For example,
                        // editing "Ann" when the list holds "Ann" and "ANN" gives 2 and is
                        // refused.
                        if(SecurityModel.UsersList.Where(p => p.UserName.Equals(UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).Count()>1)
                        {
                            RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                            {
                                Content = "User already exists.",
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            return;
                        }
                        // The entry to update is found by name, with the first case-insensitive
                        // match winning, and only its email and roles are overwritten.
                        var item = SecurityModel.UsersList.Where(p => p.UserName.Equals(UserandRoles.UserName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                        item.Email = UserandRoles.Email;
                        item.Roles = UserandRoles.Roles;
                        UserandRoles = new UserandRoles();
                        IsUserEdit = true;
                    }

                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

        }

        /// <summary>
        /// Checks that name, email and roles are all filled in, and collects every failure. The
        /// messages are appended with no separator, so missing name and email gives "Please Enter
        /// User Name.Please Enter Email." as one string in `ApiErrorMessage`.
        /// </summary>
        private bool validate_UserSave()
        {
            bool checkStatus = true;
            StringBuilder message = new StringBuilder("");
            if (string.IsNullOrEmpty(UserandRoles.UserName))
            {
                message.Append("Please Enter User Name.");
                checkStatus = false;
            }
            if (string.IsNullOrEmpty(UserandRoles.Email))
            {
                message.Append("Please Enter Email.");
                checkStatus = false;
            }
            // Roles are trimmed before the check, so a roles value made only of spaces counts as
            // empty.
            if (string.IsNullOrEmpty(UserandRoles.Roles.Trim()))
            {
                message.Append("Please Select Roles.");
                checkStatus = false;
            }
            if (!checkStatus)
            {
                ApiErrorMessage = new MessageModel() { Content = message.ToString(), Type = MESSAGETYPE.ERROR };
            }
            return checkStatus;
        }

        /// <summary>
        /// Deletes a role from the model only when no user references it. The check uses a string
        /// `Contains` on each user's roles text. It is ordinal and case-sensitive, and also matches
        /// substrings: a role "Sales" counts as in use when a user's roles text is "SalesAdmin".
        /// </summary>
        private void DeleteRoleAction(object obj)
        {
            try
            {
                if (obj is Roles)
                {
                    // Blocks deletion while any user still carries the role, so users are never
                    // left pointing at a role that has been removed.
                    if (SecurityModel.UsersList.Where(p => p.Roles.Contains((obj as Roles).RoleName)).Count() > 0)
                    {                        
                        RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                        {
                            Content = "one or more User(s) have this Role added. Please remove role for user and delete Role.",
                            Header = "Alert",
                            Owner = Application.Current.MainWindow
                        });
                        return;
                    }
                    SecurityModel.Roles.Remove(obj as Roles);
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "Role deleted successfully.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Adds the typed role to the model if its name is non-empty and not already present,
        /// ignoring case. Then it gives the form a new `Roles` object, so later typing does not
        /// rename the role that was just added.
        /// </summary>
        private void SaveRoleName_ClickAction(object obj)
        {
            try
            {
                if (!string.IsNullOrEmpty(Role.RoleName))
                {
                    // With no roles yet there is nothing to compare against, so the duplicate test
                    // runs only when the list is non-empty.
                    if (SecurityModel.Roles.Count > 0)
                    {
                        if (SecurityModel.Roles.Where(p => p.RoleName.Equals(Role.RoleName, StringComparison.InvariantCultureIgnoreCase)).Count() > 0)
                        {                            
                            RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                            {
                                Content = "Role Name already exists.",
                                Header = "Alert",
                                Owner = Application.Current.MainWindow
                            });
                            return;
                        }
                    }
                    SecurityModel.Roles.Add(Role);
                    OnPropertyChanged(() => SecurityModel);
                    Role = new Roles();
                }
                else
                {                    
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {
                        Content = "Role Name should not be Empty.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Executed by the view's cancel action and by `SaveSecurityAction` after a successful
        /// save.
        /// </summary>
        private DelegateCommand _closeCommand = null;
        /// <summary>
        ///     Cancel/Close the wizard
        /// </summary>
        public DelegateCommand CloseCommand
        {
            get
            {
                if (_closeCommand == null)
                {
                    _closeCommand = new DelegateCommand(CloseCommandAction);
                }
                return _closeCommand;
            }
        }

        /// <summary>
        /// Navigates back to the "SecurityModel_Main" view. When the model has a name, the shared
        /// security list is reloaded first and a fresh `ProgressBarItem` is sent. Otherwise the
        /// original `Current_Parameters` are passed back unchanged.
        /// </summary>
        private void CloseCommandAction(object obj)
        {
            if (!string.IsNullOrEmpty(SecurityModel.ModelName))
            {
                TreeData.LoadSecurityPowerbi();
                ProgressBarItem __parameters = new ProgressBarItem();
                __parameters.NavigateToName = "SecurityModel_Main";
                EventsHandler.RaiseOnNavigate_SecurityModel(this, new CommonEventArgs { Name = "SecurityModel_Main", Data = __parameters });
                return;
            }
            EventsHandler.RaiseOnNavigate_SecurityModel(this, new CommonEventArgs { Name = "SecurityModel_Main", Data = Current_Parameters });
        }

        private DelegateCommand _backCommand = null;
        public DelegateCommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new DelegateCommand(BackStepAction);
                }
                return _backCommand;
            }
        }
        private DelegateCommand _nextCommand = null;
        public DelegateCommand NextCommand
        {
            get
            {
                if (_nextCommand == null)
                {
                    _nextCommand = new DelegateCommand(NextStepAction);
                }
                return _nextCommand;
            }
        }

        /// <summary>
        /// Moves forward in the wizard. A non-empty argument is parsed as the target step `Id`; an
        /// empty string means the step after `CurrentStep`. For example, with `CurrentStep.Id` 1
        /// and argument "", step 2 ("Roles") is chosen. Entering "Roles" or "User Details" first
        /// runs its own check and, on failure, asks the user whether to continue.
        /// </summary>
        private void NextStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Event Entry:", MethodBase.GetCurrentMethod().Name));
            try
            {
                // Refuses to navigate while a busy state is already set, so two navigations never
                // overlap. This path returns without touching the indicator.
                if (Is_BusyModel.IsBusy)
                {
                    RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                    {                        
                        Content = "Connection is processing. please wait for completion.",
                        Header = "Alert",
                        Owner = Application.Current.MainWindow
                    });
                    return;
                }
                Is_BusyModel.SetBusyIndicator(true, "Navigating...");
                ProgressBarItem step = null;
                // The argument is read as a string; its `ToString` decides the branch and
                // `int.Parse` reads the step number. A non-numeric argument throws, which is
                // caught below and leaves `CurrentStep` unchanged.
                if (!String.IsNullOrEmpty(obj.ToString()))
                {
                    step = WizardSteps.Where(s => s.Id == int.Parse(obj as string)).FirstOrDefault();
                }
                else
                {
                    step = WizardSteps.Where(s => s.Id == (CurrentStep.Id + 1)).FirstOrDefault();
                }
                if (step != null)
                {
                    if (step.Text == "Roles")
                    {
                        bool isValidate = Validate(SecurityModel);
                        // The busy indicator is cleared before any confirmation dialog is shown.
                        // The early return below skips the final clear, so this line is what
                        // leaves the indicator off in that case.
                        Is_BusyModel.SetBusyIndicator(false);
                        // Set from inside the dialog's `Closed` callback. Any result other than an
                        // explicit OK (false or null) marks the move as cancelled, and the step is
                        // then left unchanged.
                        bool cancel_opp = false;
                        if (!isValidate)
                        {
                            DialogParameters opts = new DialogParameters();
                            opts.Owner = Application.Current.MainWindow;
                            opts.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            opts.Content = "Some values are missing.Do you still want to navigate?";
                            opts.Closed = (s, args) =>
                            {
                                if (!args.DialogResult == true || args.DialogResult == null)
                                {
                                    cancel_opp = true;
                                }
                            };
                            RadWindow.Confirm(opts);
                        }
                        if (cancel_opp)
                        {
                            return;
                        }
                    }
                    // Step 3 is registered as "User Details " with a trailing space, so the text
                    // is trimmed here for the comparison to match.
                    if (step.Text.Trim() == "User Details")
                    {
                        bool isValidate = Validate_Users_Step(SecurityModel);
                        Is_BusyModel.SetBusyIndicator(false);
                        bool cancel_opp = false;
                        if (!isValidate)
                        {
                            DialogParameters opts = new DialogParameters();
                            opts.Owner = Application.Current.MainWindow;
                            opts.DialogStartupLocation = WindowStartupLocation.CenterOwner;
                            opts.Content = "Add atleast on role before adding Users.?";
                            opts.Closed = (s, args) =>
                            {
                                if (!args.DialogResult == true || args.DialogResult == null)
                                {
                                    cancel_opp = true;
                                }
                            };
                            RadWindow.Confirm(opts);
                        }
                        if (cancel_opp)
                        {
                            return;
                        }
                    }
                    CurrentStep = step;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            // Runs after both success and a caught exception, so the busy state set above is
            // cleared on every path that passes the busy check.
            Is_BusyModel.SetBusyIndicator(false);
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Event Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Requires a model name and a non-empty `UserListString`, and shows all failures in one
        /// alert with messages appended back to back. As a side effect it always serializes `Roles`
        /// and `UsersList` to UTF-8 JSON bytes in `Roles_List` and `Users_List`, even when it
        /// returns false.
        /// </summary>
        private bool Validate_Save(RLS_PowerBI_Model rLS_PowerBI_Model)
        {
            bool checkStatus = true;
            StringBuilder message = new StringBuilder("");
            if (string.IsNullOrEmpty(SecurityModel.ModelName))
            {
                message.Append("Please enter model name");
                checkStatus = false;
            }

            // Serialization runs before the user check, so `UserListString` is read after
            // `Users_List` has been refreshed from the current `UsersList`.
            rLS_PowerBI_Model.Roles_List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rLS_PowerBI_Model.Roles));
            rLS_PowerBI_Model.Users_List = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(rLS_PowerBI_Model.UsersList));


            if (string.IsNullOrEmpty(SecurityModel.UserListString))
            {
                message.Append("Please add atleast one User.");
                checkStatus = false;
            }


            if (!checkStatus)
            {
                RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = message.ToString(),
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
            }
            return checkStatus;
        }
        private bool Validate(RLS_PowerBI_Model rLS_PowerBI_Model)
        {
            bool checkStatus = true;
            StringBuilder message = new StringBuilder("");
            if (!checkStatus)
            {
                ApiErrorMessage = new MessageModel() { Content = message.ToString(), Type = MESSAGETYPE.ERROR };
            }
            return checkStatus;
        }

        /// <summary>
        /// Gate for entering the user step: at least one role must exist, since each user needs
        /// roles chosen from that list. On failure the message goes to `ApiErrorMessage`, and
        /// `NextStepAction` also shows its own confirmation dialog.
        /// </summary>
        private bool Validate_Users_Step(RLS_PowerBI_Model rLS_PowerBI_Model)
        {
            bool checkStatus = true;
            StringBuilder message = new StringBuilder("");
            if (SecurityModel.Roles.Count == 0)
            {
                message.Append("Add atleast on role before adding Users.");
                checkStatus = false;
            }
            if (!checkStatus)
            {
                ApiErrorMessage = new MessageModel() { Content = message.ToString(), Type = MESSAGETYPE.ERROR };
            }
            return checkStatus;
        }

        /// <summary>
        /// Moves backward, either to the step whose `Id` is given as a string or to `CurrentStep.Id
        /// - 1`. When no step matches, for example going back from step 1 to `Id` 0, `CurrentStep`
        /// stays as it is. Unlike `NextStepAction`, it never sets the busy indicator.
        /// </summary>
        private void BackStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Event Entry:", MethodBase.GetCurrentMethod().Name));
            if (Is_BusyModel.IsBusy)
            {
                RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {                    
                    Content = "Connection is processing. please wait for completion.",
                    Header = "Alert",
                    Owner = Application.Current.MainWindow
                });
                return;
            }
            ProgressBarItem step = null;
            if (!String.IsNullOrEmpty(obj.ToString()))
            {
                step = WizardSteps.Where(s => s.Id == int.Parse(obj as string)).FirstOrDefault();
                if (step != null)
                {
                    CurrentStep = step;
                }
            }
            else
            {
                step = WizardSteps.Where(s => s.Id == (CurrentStep.Id - 1)).FirstOrDefault();
                if (step != null)
                {
                    CurrentStep = step;
                }
            }
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Event Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Reloads the wizard when the view is shown again. It picks the model the same way as
        /// `OnViewModelLoaded`, returns to step 1 and page index 0, and then rebuilds the steps. If
        /// `Current_Parameters` has no parameters, the current `SecurityModel` is kept as it is.
        /// </summary>
        public void RefreshModelLoaded()
        {
            if (Current_Parameters.Parameters.Count > 0)
            {
                if (Current_Parameters.Text == "SecurityModel_Edit")
                {
                    SecurityModel = (RLS_PowerBI_Model)Current_Parameters.Parameters["SecurityModel_Object"];
                    IsNew = false;
                }
                else
                {
                    IsNew = true;
                    SecurityModel = new RLS_PowerBI_Model();
                }
            }
            // This looks up step 1 in the existing step list. `SecurityModel_Loaded` then rebuilds
            // the list, and `CurrentStep` ends on the first step of the new list.
            CurrentStep = WizardSteps.Where(s => s.Id == 1).FirstOrDefault();
            Radwizard_selectedpageindex = 0;
            SecurityModel_Loaded();
        }
        /// <summary>
        /// First-load entry point. `Current_Parameters` must already be assigned, since its
        /// `Parameters` are read straight away. Text "SecurityModel_Edit" casts
        /// `Parameters["SecurityModel_Object"]` to the model to edit; any other text starts a blank
        /// model.
        /// </summary>
        public void OnViewModelLoaded()
        {
            if (Current_Parameters.Parameters.Count > 0)
            {
                if (Current_Parameters.Text == "SecurityModel_Edit")
                {
                    SecurityModel = (RLS_PowerBI_Model)Current_Parameters.Parameters["SecurityModel_Object"];
                    IsNew = false;
                }
                else
                {
                    IsNew = true;
                    SecurityModel = new RLS_PowerBI_Model();
                }
            }
            SecurityModel_Loaded();
        }
        private void SecurityModel_Loaded()
        {
            LoadWizardSteps();
        }
        /// <summary>
        /// Rebuilds the three wizard steps from scratch and makes the first one current. Step 1
        /// shows only Next, step 2 shows only Back, and step 3 shows neither. Progress is 50 for
        /// step 1 and 100 for the other two.
        /// </summary>
        private void LoadWizardSteps()
        {
            WizardSteps.Clear();
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            // A positive `Id` means the model already exists in the database, so edit mode is
            // forced even if the navigation text did not select it.
            if (SecurityModel.Id > 0)
            {
                IsNew = false;
            }
            WizardSteps.Add(new ProgressBarItem { Id = 1, Text = "Basic Information", Back = Visibility.Collapsed, Next = Visibility.Visible, Progress = 50 });
            WizardSteps.Add(new ProgressBarItem { Id = 2, Text = "Roles", Back = Visibility.Visible, Next = Visibility.Collapsed, Progress = 100 });
            WizardSteps.Add(new ProgressBarItem { Id = 3, Text = "User Details ", Back = Visibility.Collapsed, Next = Visibility.Collapsed, Progress = 100 });
            ProgressBarItem step = WizardSteps.FirstOrDefault();
            CurrentStep = step;
            Logger4Net.Write(LogLevel.Debug, String.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }

        public void DisposeViewModel()
        {
        }
        internal void SearchUser(string SearchText)
        {
        }
    }
}
