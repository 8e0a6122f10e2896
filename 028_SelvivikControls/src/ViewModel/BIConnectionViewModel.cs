/*
 * Drives a connection-setup wizard for a BI server. The constructor clones the incoming connection
 * twice: one copy is edited through the wizard and the other keeps the parent state used to look
 * up stored access groups. It then builds an ordered list of steps from the connection's software
 * type and shows the first one. Next and Back commands move between steps by adjacent Id. The same
 * instance is set as the DataContext of the credentials view, so that view binds to these
 * properties.
 */
using Selvivik.Controls.Views;
using Selvivik.Data;
using Selvivik.Entities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;
using Selvivik.Common.Logging;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// Name : BIConnectionViewModel
    /// Description : View Model for BI Connection Window
    /// </summary>
    public class BIConnectionViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// BI Model NULL Contructor is private
        /// </summary>
        private BIConnectionViewModel() { }

        /// <summary>
        /// Each command field is created on first read of its property and reused after that.
        /// </summary>
        DelegateCommand _testPlanCommand;
        DelegateCommand _backCommand;
        DelegateCommand _nextCommand;
        DelegateCommand _detectApiVersionCommand;
        BIModel _biConnectionModel = null;
        BIModel _parentBIConnection;
        ObservableCollection<ProgressBarItem> _wizardSteps = null;
        ProgressBarItem _currentStep = null;
        TableauVersionInfo _selectedApiVersion;
        AccessGroupsModelCollection _groupsCollection;

        #endregion

        #region Private Methods

        /// <summary>
        /// Test plan command action
        /// </summary>
        /// <param name="obj"></param>
        private void TestPlanStepAction(object obj)
        {
        }

        /// <summary>
        /// Detect Api Verion from Server Command Action
        /// Executes the Web Request and fecthes the Api version
        /// </summary>
        /// <param name="obj"></param>
        private void DetectApiVersionAction(object obj)
        {
            // Entry and exit are logged by reading the running method's name through reflection.
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Entry:", MethodBase.GetCurrentMethod().Name));

            try
            {
                // Only the Tableau case does any work. Each other software type falls through with
                // no action. Exceptions are logged and not rethrown, so a failed request leaves
                // the view model unchanged.
                switch (BiConnectionModel.BI_Type.softwareType)
                {
                    case BISoftware.OBIEE:
                    break;
                    case BISoftware.BUSINESS_OBJECTS:
                    break;
                    case BISoftware.COGNOS:
                    break;
                    case BISoftware.TABLEAU:
                    // Uses the REST URL held on the editable clone, so a URL entered in the
                    // credentials step is used without saving first.
                    TableauServiceContext.GetSupportedRestApiVersion(this.BiConnectionModel.SAP_Rest_Url);
                    break;
                    case BISoftware.BI_PUBLISHER:
                    break;
                    case BISoftware.MICROSTRATEGY:
                    break;
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }

            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Next Step Command Action
        /// </summary>
        /// <param name="obj"></param>
        private void NextStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Entry:", MethodBase.GetCurrentMethod().Name));
            // Relies on step Ids being consecutive from 1. On the last step no Id matches,
            // FirstOrDefault gives null and CurrentStep stays as it is. For example, on OBIEE step
            // 3 it looks for Id 4 and finds nothing. This dereferences CurrentStep, which the
            // constructor sets through LoadWizardSteps.
            ProgressBarItem nextStep = WizardSteps.Where(s => s.Id == CurrentStep.Id + 1).FirstOrDefault();

            if (nextStep != null)
                CurrentStep = nextStep;
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Back Command Action
        /// </summary>
        /// <param name="obj"></param>
        private void BackStepAction(object obj)
        {
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Entry:", MethodBase.GetCurrentMethod().Name));
            // Mirror of NextStepAction. On step 1 it looks for Id 0, finds nothing, and the step
            // does not change.
            ProgressBarItem prevStep = WizardSteps.Where(s => s.Id == CurrentStep.Id - 1).FirstOrDefault();

            if (prevStep != null)
                CurrentStep = prevStep;
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Event Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Loads Wizard Steps
        /// </summary>
        private void LoadWizardSteps()
        {
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Method Entry:", MethodBase.GetCurrentMethod().Name));
            // OBIEE gets an extra Usage Tracking step, so its Progress values are 33, 63 and 100.
            // Every other type gets two steps at 50 and 100. Back is hidden on the first step and
            // Next is hidden on the last, so the commands are not offered where they would do
            // nothing.
            if(BiConnectionModel.BI_Type.softwareType == BISoftware.OBIEE)
            {
                WizardSteps.Add(new ProgressBarItem()
                {
                    Id = 1,
                    Text = "Credentials",
                    Command = TestPlanCommand,
                    Control = GetCredentialsControl(),
                    Back = Visibility.Collapsed,
                    Next = Visibility.Visible,
                    Progress = 33
                });
                WizardSteps.Add(new ProgressBarItem()
                {
                    Id = 2,
                    Text = "Usage Tracking",
                    Command = TestPlanCommand,
                    Control = new BIUsageTrackingView(),
                    Back = Visibility.Visible,
                    Next = Visibility.Visible,
                    Progress = 63
                });
                WizardSteps.Add(new ProgressBarItem()
                {
                    Id = 3,
                    Text = "SSO/Web",
                    Command = TestPlanCommand,
                    Control = new BISingleSignOnView(),
                    Back = Visibility.Visible,
                    Next = Visibility.Collapsed,
                    Progress = 100
                });
            }
            else
            {
                WizardSteps.Add(new ProgressBarItem()
                {
                    Id = 1,
                    Text = "Credentials",
                    Command = TestPlanCommand,
                    Control = GetCredentialsControl(),
                    Back = Visibility.Collapsed,
                    Next = Visibility.Visible,
                    Progress = 50
                });
                WizardSteps.Add(new ProgressBarItem()
                {
                    Id = 2,
                    Text = "SSO/Web",
                    Command = TestPlanCommand,
                    Control = new BISingleSignOnView(),
                    Back = Visibility.Visible,
                    Next = Visibility.Collapsed,
                    Progress = 100
                });
            }
            // Appends to whatever WizardSteps already holds, then starts on the first item, which
            // is Id 1 when the list started empty.
            ProgressBarItem firstStep = WizardSteps.FirstOrDefault();
            CurrentStep = firstStep;
            Logger4Net.Write(LogLevel.Info, string.Format("{0} Method Exit:", MethodBase.GetCurrentMethod().Name));
        }

        /// <summary>
        /// Gets the Credentials control based on selected BI connection type
        /// </summary>
        /// <returns></returns>
        private UserControl GetCredentialsControl()
        {
            // Picks the credentials view that matches the software type. Each view gets this
            // instance as its DataContext so its fields bind to BiConnectionModel and the commands
            // here. Any value not listed falls back to the OBIEE view.
            UserControl tempControl = null;
            switch (BiConnectionModel.BI_Type.softwareType)
            {
                case BISoftware.OBIEE:
                    tempControl = new OBIEECredentials() { DataContext = this };
                    break;
                case BISoftware.BUSINESS_OBJECTS:
                    tempControl = new BOCredentials() { DataContext = this };
                    break;
                case BISoftware.COGNOS:
                    tempControl = new CognosCredentials() { DataContext = this };
                    break;
                case BISoftware.TABLEAU:
                    tempControl = new TableauCredentials() { DataContext = this };
                    break;
                case BISoftware.BI_PUBLISHER:
                    tempControl = new BIPublisherCredentials() { DataContext = this };
                    break;
                case BISoftware.MICROSTRATEGY:
                    tempControl = new MicroStrategyCredentials() { DataContext = this };
                    break;
                default:
                    tempControl = new OBIEECredentials() { DataContext = this };
                    break;
            }
            return tempControl;
        }
        /// <summary>
        /// Sets the Group selection based on other BI connections created
        /// </summary>
        private void SetGroupsSelection()
        {
            // The group list is filled once from the logged-in user's access groups and kept for
            // later calls.
            if (this.GroupsCollection == null)
            {
                this.GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            }
            if (this.GroupsCollection == null)
                return;
            AccessGroupsModelCollection groups = new AccessGroupsModelCollection();

            // Stored groups are read only for a connection whose ModelType is defined. Otherwise
            // groups stays empty, which leads to the select-all branch.
            if (ParentBIConnection.ModelType != Entities.BIModelType.UNDEFINED)
            {
                //Get Groups of Connection
                groups = DBManager.GetConnectionGroups(ParentBIConnection);
            }
            // With no assigned groups, every available group is selected by default.
            if (groups.Count == 0)
            {
                //Group Not Assigned to Connection, Default to Select All
                foreach (AccessGroupsModel group in GroupsCollection)
                {
                    group.IsSelected = true;
                }
            }
            else
            {
                // Otherwise only groups whose GroupId appears in the connection's list are
                // selected. For example, if the available Ids are 1, 2 and 3 and the connection
                // holds 2, only group 2 ends up selected and the others are cleared.
                foreach (AccessGroupsModel item in GroupsCollection)
                {
                    AccessGroupsModel group = groups.Where(g => g.GroupId == item.GroupId).FirstOrDefault();
                    //Group Assigned to Connection
                    if (group != null)
                        item.IsSelected = true;
                    else
                        item.IsSelected = false;
                }
            }
            // Raises the change for the whole collection after the IsSelected flags have been set
            // in place.
            OnPropertyChanged("GroupsCollection");
        }

        #endregion 

        #region Public Properties

        /// <summary>
        /// Gets the Test Plan Execution Command 
        /// </summary>
        public DelegateCommand TestPlanCommand => _testPlanCommand ?? (_testPlanCommand = new DelegateCommand(TestPlanStepAction));

        /// <summary>
        /// Gets the Back Step Command 
        /// </summary>
        public DelegateCommand BackCommand => _backCommand ?? (_backCommand = new DelegateCommand(BackStepAction));

        /// <summary>
        /// Gets the Next Step Command 
        /// </summary>
        public DelegateCommand NextCommand => _nextCommand ?? (_nextCommand = new DelegateCommand(NextStepAction));

        /// <summary>
        /// Gets the Detecr API Version on Server
        /// </summary>
        public DelegateCommand DetectApiVersionCommand => _detectApiVersionCommand ?? (_detectApiVersionCommand = new DelegateCommand(DetectApiVersionAction));



        /// <summary>
        /// Gets or sets the BI Model Clone
        /// </summary>
        public BIModel BiConnectionModel
        {
            // Clone of the incoming connection. This is the copy the wizard views edit, and its
            // BI_Type decides which steps and credentials view are built.
            get => _biConnectionModel;
            set
            {
                _biConnectionModel = value;
                OnPropertyChanged(() => BiConnectionModel);
            }
        }

        /// <summary>
        /// Parent BI Connection Clone
        /// </summary>
        public BIModel ParentBIConnection
        {
            // A separate clone of the incoming connection, so edits to BiConnectionModel do not
            // reach it. SetGroupsSelection uses it to find the stored groups.
            get { return (this._parentBIConnection); }
            set
            {
                this._parentBIConnection = value;
                OnPropertyChanged("ParentBIConnection");
            }
        }

        #region Wizard Properties

        public ObservableCollection<ProgressBarItem> WizardSteps
        {
            get
            {
                // Created lazily, so the getter never returns null and LoadWizardSteps can add to
                // it straight away.
                if (_wizardSteps == null)
                {
                    _wizardSteps = new ObservableCollection<ProgressBarItem>();
                }
                return _wizardSteps;
            }
            set
            {
                // Assigning the same reference raises no change notification.
                if (_wizardSteps != value)
                {
                    _wizardSteps = value;
                    OnPropertyChanged(() => WizardSteps);
                }
            }
        }

        public ProgressBarItem CurrentStep
        {
            get => _currentStep;
            // Also raises BiConnectionModel, so bindings in the newly shown step's control read
            // the model again when the step changes.
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
                OnPropertyChanged(() => BiConnectionModel);
            }
        }

        public TableauVersionInfo SelectedApiVersion
        {
            get { return (this._selectedApiVersion); }
            set
            {
                // The change notification is raised only when a different instance is assigned.
                if (value != this._selectedApiVersion)
                {
                    this._selectedApiVersion = value;
                    OnPropertyChanged("SelectedApiVersion");
                }
            }
        }

        #endregion

        /// <summary>
        /// List of Groups available in current domain
        /// </summary>
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return (this._groupsCollection); }
            set
            {
                this._groupsCollection = value;
                OnPropertyChanged("GroupsCollection");
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Passing a null connectionModel throws on Clone. The order matters here:
        /// BiConnectionModel must be set before LoadWizardSteps reads its BI_Type, and
        /// ParentBIConnection must be set before SetGroupsSelection reads its ModelType.
        /// </summary>
        public BIConnectionViewModel(BIModel connectionModel)
        {
            this.ParentBIConnection = (BIModel)connectionModel.Clone();
            this.BiConnectionModel = (BIModel)connectionModel.Clone();
            LoadWizardSteps();
            SetGroupsSelection();
        }
        #endregion
    }
}
