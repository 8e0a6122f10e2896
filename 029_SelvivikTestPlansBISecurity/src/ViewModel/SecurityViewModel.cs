/*
 * Backs a WPF editor for a security test plan: it keeps the plan, the chosen BI connection and
 * user, the access-group selection, the account rows and a four-step progress bar. Shared state
 * sits in SecurityTestingPrameters, which OnCurrentStepChanged attaches as the current step's
 * Parameters. Moving between steps means setting NavigateToName on CurrentStep and publishing it
 * through the event aggregator; CurrentStepChangeRequest picks the matching step and ignores items
 * carrying another instance's unique key. Handlers on the static EventsHandler act only when the
 * event's plan Id and the selected tab's plan name match this plan. SaveAction validates, rejects
 * duplicate sibling names, then saves plan data and account rows on background tasks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Selvivik.CommonControls;
using Selvivik.Common;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Command;
using Selvivik.Common.Configuration;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.CommonControls.Model.Security;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.BISecurity.Behaviours;
using Selvivik.TestPlans.BISecurity.Data;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;



namespace Selvivik.TestPlans.BISecurity.ViewModel
{
    /// <summary>
    /// Created through the importing constructor, which builds the step lists, the unique parameter
    /// key and the menu tree, and attaches handlers to the static EventsHandler events and to the
    /// ProgressBarItem channel of the application event aggregator.
    /// </summary>
    public class SecurityViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Global Variable
        /// <summary>
        /// Starts as an empty plan rather than null, so the handlers' TestPlan.Id comparisons and
        /// Validate's name check have an object to read before a real plan is assigned.
        /// </summary>
        TestPlan _testPlan = new TestPlan(); //To hold the current testplan object

        /// <summary>
        /// This one parameter collection is attached to each step that becomes current, so the
        /// values stored here under ConstantNames keys (UniqeKey, TestPlan, GroupsCollection,
        /// Settings) are what a published step carries to other view models.
        /// </summary>
        private ParametersCollection _SecurityTestingPrameters;
        public ParametersCollection SecurityTestingPrameters
        {
            get
            {
                // Created on first read, so the SetParameterValue calls in the constructor and in
                // the setters have a collection to write to; an assignment, such as the one in
                // CurrentStepChangeRequest, replaces it and raises a change notification.
                if (_SecurityTestingPrameters == null)
                {
                    _SecurityTestingPrameters = new ParametersCollection();
                }
                return _SecurityTestingPrameters;
            }
            set
            {
                _SecurityTestingPrameters = value;
                OnPropertyChanged(() => SecurityTestingPrameters);
            }
        }
        #endregion

        #region Configuration Model

        private SecuritySettings _settings = null;
        /// <summary>
        /// Created empty on first read. The setter also writes the value into
        /// CurrentStep.Parameters, so it needs CurrentStep to be non-null; the constructor selects
        /// the first step before anything else for that reason.
        /// </summary>
        public SecuritySettings Settings
        {
            get
            {
                if (_settings == null)
                {
                    _settings = new SecuritySettings();
                }
                return _settings;
            }
            set
            {
                _settings = value;
                 CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }
        #endregion                                

        /// <summary>
        /// Recomputed on every read from the first root of TreeModelData's tree, keeping the
        /// children whose software type is one of the listed BISoftware values. Each read returns a
        /// new collection instance.
        /// </summary>
        public Selvivik.Entities.BIModelCollection BICollection
        {
            get
            {
                BIModelCollection BICol = new BIModelCollection();

                // Only the first root's direct children are searched; other roots and deeper
                // descendants are not. With no roots at all an empty collection is returned.
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    List<BIModel> bilist = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => (c.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || c.BI_Type.softwareType == BISoftware.BUSINESS_OBJECTS || c.BI_Type.softwareType == BISoftware.Infomatica || c.BI_Type.softwareType == BISoftware.AlyxClassic)).ToList();
                    if (bilist != null)
                        BICol = new BIModelCollection(bilist);
                    
                    return BICol;
                }
                else return new BIModelCollection();
            }
        }
        /// <summary>
        /// Test plan handled by this view model
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            // The setter raises no change notification for TestPlan itself. It mirrors the plan
            // into TestPlan_Details and the shared parameters, then reruns SetGroupsSelection,
            // which rebuilds GroupsCollection from the login's access groups and reapplies the
            // stored selection; the assignment inside SaveTestPlanData goes through this path too.
            set
            {
                _testPlan = value;
                TestPlan_Details = _testPlan;
                SecurityTestingPrameters.SetParameterValue(ConstantNames.TestPlan, _testPlan);
                SetGroupsSelection();
            }
        }

        private AccessGroupsModelCollection _groupsCollection;

        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            // Mirrored into the shared parameters under ConstantNames.GroupsCollection so other
            // steps see the same collection. Validate requires at least one item in it with
            // IsSelected set.
            set
            {
                _groupsCollection = value;
                SecurityTestingPrameters.SetParameterValue(ConstantNames.GroupsCollection, _groupsCollection);
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        private ICollectionView notify;
        /// <summary>
        /// Built once, on first read, from the notifications TreeModelData returns for the current
        /// plan, wrapped in a Telerik QueryableCollectionView. A later change of TestPlan does not
        /// rebuild it unless the setter first assigns null.
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    var no = TreeModelData.Instance.GetNotificaitons(TestPlan);
                    ObservableCollection<Notification> notifies = new ObservableCollection<Notification>();
                    foreach (NotifyModel model in no)
                    {
                        new Notification();
                        // Only the exact string "Y" makes a subscription entry; any other value,
                        // including "y" or null, makes a plain notification entry.
                        if (model.EMAIL_SUBSCRIPTION == "Y")
                            notifies.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.SubscriptionType, model.ID, TestPlan));
                        else
                            notifies.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.NotificationType, model.ID, TestPlan));


                    }
                    notify = new QueryableCollectionView(notifies);
                }
                return notify;
            }
            set
            {
                notify = value;
            }
        }

        private DelegateCommand _saveNotifyCommand;

        /// <summary>
        /// Created once on first read and reused, as with the other commands in this class.
        /// </summary>
        public DelegateCommand SaveNotifyCommand
        {
            get
            {
                if (_saveNotifyCommand == null)
                {
                    _saveNotifyCommand = new DelegateCommand(SaveNotify);
                }
                return _saveNotifyCommand;
            }


        }

        /// <summary>
        /// Runs only on the client. It saves through SaveTestPlanData directly, without Validate or
        /// the duplicate-name check that SaveAction performs, and raises OnNotifySave with the
        /// notification view as Tag only after that save returns, so a failed save skips the event.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    await SaveTestPlanData();

                    CommonEventArgs eventArgs = new CommonEventArgs();
                    { eventArgs.Tag = Notify; eventArgs.Plan = TestPlan; }
                    EventsHandler.RaiseOnNotifySave(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                // The exception is logged in full, then its message again at Error level.
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
        }

        /// <summary>
        /// To set selection to permissions grid
        /// </summary>
        private void SetGroupsSelection()
        {
            // On the server the method returns before assigning GroupsCollection, so there it
            // keeps whatever value it had, null by default.
            if (GlobalSharedData.Instance.IsServer)
                return;

            // Starts from a fresh copy of the logged-in user's access groups on each call, so
            // selections made on the previous collection are discarded.
            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection grouplist = new AccessGroupsModelCollection();

            // Only a plan with a non-zero Id has stored groups. Its BIModel is created if missing
            // and given the selected repository before the lookup, since the database call
            // receives the plan itself.
            if (TestPlan != null && TestPlan.Id != 0)
            {
                if (TestPlan.BIModel == null) TestPlan.BIModel = new BIModel();

                TestPlan.BIModel.Repository =  TreeModelData.Instance.SelectedRepository;

                grouplist = DBManager.GetTestPlanGroups(TestPlan);
            }
            // With no stored groups, as for a new plan, every group is selected. Otherwise a group
            // is selected only when its GroupId appears in the stored list: for login groups 1, 2
            // and 3 and stored group 2, only group 2 ends up selected.
            if (grouplist.Count == 0 && GroupsCollection != null)
            {
                GroupsCollection.Where(g => g.IsSelected == false).ToList();
                foreach (AccessGroupsModel model in GroupsCollection)
                {
                    model.IsSelected = true;
                }
            }
            else if (GroupsCollection != null)
            {
                foreach (AccessGroupsModel model in GroupsCollection)
                {
                    AccessGroupsModel plmodel = grouplist.Where(g => g.GroupId == model.GroupId).FirstOrDefault();

                    if (plmodel != null)
                        model.IsSelected = true;
                    else
                        model.IsSelected = false;
                }
            }

            // Raised again after the IsSelected flags change, because the setter's own
            // notification came before they were set.
            OnPropertyChanged(() => GroupsCollection);
        }

        /// <summary>
        /// Starts as an empty BIModel rather than null, so until a connection is chosen or null is
        /// assigned, Validate takes its field-check branch instead of reporting a missing
        /// connection.
        /// </summary>
        private BIModel _selected_bIConnection = new BIModel();

        /// <summary>
        /// Selecting a connection also sets it on the plan and its run settings, stores it in the step parameters and
        /// refreshes UserCollection, which is built from its Mapping.
        /// </summary>
        public BIModel Selected_bIConnection
        {
            get { return _selected_bIConnection; }
            set
            {
                _selected_bIConnection = value;
                OnPropertyChanged(() => Selected_bIConnection);
                // The same object becomes the plan's BIModel and the settings' BIModel, so later
                // edits to the selected connection are seen through all three references.
                TestPlan.BIModel = value;
                Settings.BIModel = value;

                if (value != null)
                    Logger4Net.Write(LogLevel.Debug, string.Concat(value.Name, " selected."));

                // Stored in the shared parameters under the key ConstantNames.SelectedBIUser,
                // which is the key this code uses for the connection.
                CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIUser, _selected_bIConnection);
                OnPropertyChanged(() => UserCollection);
            }
        }
        /// <summary>
        /// Recomputed on each read from the selected connection's Mapping, and empty when there is
        /// no connection or no mapping; the connection setter raises its change notification so
        /// bindings read it again.
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                if (Selected_bIConnection != null && Selected_bIConnection.Mapping != null)
                    return TreeModelData.Instance.GetUserCollection(Selected_bIConnection.Mapping);
                else
                    return new BIModelCollection();
            }
        }
        private BIModel _selected_bIUser = new BIModel();
        public BIModel Selected_bIUser
        {
            get { return _selected_bIUser; }
            // The selected user is kept as the plan's BIModelTwo and is passed to DBHelper when
            // SaveTestCases inserts or updates account rows. A non-null choice marks the current
            // step unsaved; clearing it does not.
            set
            {
                _selected_bIUser = value;
                OnPropertyChanged(() => Selected_bIUser);
                TestPlan.BIModelTwo = value;

                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Debug, string.Concat(value.Name, " selected."));
                    CurrentStep.IsSaved = false;
                }
            }
        }
        #region ProgressStep Data
        /// <summary>
        /// Lookup table for CurrentStepChangeRequest, which matches NavigateToName against Text. It
        /// includes a Container entry that the visible step lists lack, so a request for Container
        /// still resolves to a step; that entry has no Tag or Tab_id.
        /// </summary>
        private ObservableCollection<ProgressBarItem> _temp_testPlanSteps = null;
        public ObservableCollection<ProgressBarItem> Temp_testPlanSteps
        {
            get
            {
                if (_temp_testPlanSteps == null)
                {
                    _temp_testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    _temp_testPlanSteps.Add(new ProgressBarItem() { Id = (int)1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.Security });
                    _temp_testPlanSteps.Add(new ProgressBarItem() { Id = (int)2, Tab_id = 1, IsEnabled = true, IsSelected = false, Tag = "Home", Text = "Accounts", Progress = 50, TPType = TPType.Security });
                    _temp_testPlanSteps.Add(new ProgressBarItem() { Id = (int)3, Text = "Container", Progress = 50, TPType = TPType.Security });
                    _temp_testPlanSteps.Add(new ProgressBarItem() { Id = (int)4, Tab_id = 2, IsEnabled = true, IsSelected = false, Tag = "Run",  Text = "Run", Progress = 74, TPType = TPType.Security });
                    _temp_testPlanSteps.Add(new ProgressBarItem() { Id = (int)5, Tab_id = 3, IsEnabled = true, IsSelected = false, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.Security });  
                }
                return _temp_testPlanSteps;
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab = null;
        /// <summary>
        /// Filled by the TestPlanSteps getter with the first three steps, whose Text carries a
        /// trailing separator for display. The setter notifies only when a different instance is
        /// assigned.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps_Tab
        {
            get
            {
                if (_testPlanSteps_Tab == null)
                {
                    _testPlanSteps_Tab = new ObservableCollection<ProgressBarItem>();
                }
                return _testPlanSteps_Tab;
            }

            set
            {
                if (_testPlanSteps_Tab != value)
                {
                    this._testPlanSteps_Tab = value;
                    OnPropertyChanged(() => TestPlanSteps_Tab);
                }
            }
        }
        private ObservableCollection<ProgressBarItem> _testPlanSteps = null;
        /// <summary>
        /// Building this list on first read also fills TestPlanSteps_Tab, so the tab list stays
        /// empty until TestPlanSteps has been read once; the constructor reads it first.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    _testPlanSteps.Add(new ProgressBarItem() { Id = (int)1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.Security });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = (int)2, Tab_id = 1, IsEnabled = true, IsSelected = false, Tag = "Home", Text = "Accounts", Progress = 50, TPType = TPType.Security });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = (int)3, Tab_id = 2, IsEnabled = true, IsSelected = false, Tag = "Run",  Text = "Run", Progress = 75, TPType = TPType.Security });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = (int)4, Tab_id = 3, IsEnabled = true, IsSelected = false, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.Security });

                    // Set to 4 here, then overwritten with 3 once the three tab entries are added,
                    // so the value it keeps matches the tab list.
                    ColumnCount = _testPlanSteps.Count;

                    // Tab entries reuse the Ids, Tab_ids and Tags of the first three steps, which
                    // lets the CurrentStep setter select the matching tab by Tag.
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = (int)1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start       >  ", Progress = 25, TPType = TPType.Security });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = (int)2, Tab_id = 1, IsEnabled = true, IsSelected = false, Tag = "Home", Text = "Accounts       >  ", Progress = 50, TPType = TPType.Security });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = (int)3, Tab_id = 2, IsEnabled = true, IsSelected = false, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.Security });
                    ColumnCount = 3;

                }
                return _testPlanSteps;
            }
        }

        private ProgressBarItem _currentStep = null;
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                _currentStep = value;
                try
                {
                    // Selection is kept exclusive in both lists by clearing every flag and then
                    // setting the item whose Tag equals the new step's Tag. When no item has that
                    // Tag, as for Run History in the tab list or for the Container step,
                    // FirstOrDefault yields null and the exception is caught, which also skips any
                    // statements after it; a null value throws the same way.
                    TestPlanSteps.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                    TestPlanSteps_Tab.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                }
                catch
                {
                }

                // This notification drives HostViewModel_PropertyChanged, which attaches the
                // shared parameters to the new step.
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Stays 2 until TestPlanSteps is first built, after which it is 3.
        /// </summary>
        private int _columnCount = 2;
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                    OnPropertyChanged(() => ColumnCount);
                }
            }
        }
        #endregion

        #region ProgessBar Tab Selection Action

        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;

        /// <summary>
        /// Bound to the progress bar items; the command parameter is the clicked ProgressBarItem.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<object> TabSelectionCommand
        {
            get
            {
                if (_TabSelectionCommand == null)
                {
                    _TabSelectionCommand = new Selvivik.Common.Command.DelegateCommand<object>(TabSelectionAction);
                }

                return _TabSelectionCommand;
            }
        }
        /// <summary>
        /// obj must be a ProgressBarItem with a Tag, or the cast or ToString throws. Only
        /// TestPlanSteps is reselected here; the tab list follows once the SelectedDCITEM
        /// assignment publishes a step and CurrentStep changes.
        /// </summary>
        private void TabSelectionAction(object obj)
        {
            string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
            TestPlanSteps.ToList().ForEach(c => { c.IsSelected = false; });
            TestPlanSteps.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;

            if (Root != null)
            {
                // Home and Reports, compared case-insensitively, go to Root; any other Tag selects
                // the Root child with the same Header, so Run History picks the Run History item
                // and Properties picks Properties.
                if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                    SelectedDCITEM = (Root).Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                else
                {
                    SelectedDCITEM = Root;
                }
            }
        }
        #endregion
        private bool _menu_enabled = true;
        /// <summary>
        /// Bound to enable the menu; EventsHandler_OnBusyCursorChanged turns it off while this plan
        /// reports busy.
        /// </summary>
        public bool Menu_Enabled
        {
            get { return _menu_enabled; }
            set
            {
                _menu_enabled = value;
                OnPropertyChanged(() => Menu_Enabled);
            }
        }

        private void EventsHandler_OnBusyCursorChanged(object sender, CommonEventArgs e)
        {

            // Acts only when the event's plan Id equals this plan's Id and the selected tab's plan
            // name equals this plan's name, the same filter the other EventsHandler handlers here
            // use.
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan plan = (TestPlan)e.Data;
            TabModel _Model = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();

                if (plan.Id == TestPlan.Id && _Model != null && _Model.TestPlan.Name == TestPlan.Name)
                {
                    // Enabled first, then disabled when IsBusy converts to true, so the final
                    // value is the opposite of IsBusy.
                    Menu_Enabled = true;
                    if (Convert.ToBoolean(e.IsBusy))
                        Menu_Enabled = false;
                }
            }
        }
        /// <summary>
        /// Holds the lines from the last failed Validate call for the alert dialogs. It is written
        /// only on failure, so it keeps old text after a successful validation; callers show it
        /// only right after a failure.
        /// </summary>
        private string _message = string.Empty;


        /// <summary>
        /// Constructor executes on declaration of viewmodel
        /// </summary>
        [ImportingConstructor]
        public SecurityViewModel()
        {
           // Must come first: reading TestPlanSteps builds the step and tab lists, and CurrentStep
           // has to be set before anything writes through CurrentStep.Parameters.
           CurrentStep = TestPlanSteps.FirstOrDefault();
            // A GUID without hyphens, 32 hex digits, tags this instance's parameters;
            // CurrentStepChangeRequest compares it to ignore steps published by other security
            // plan view models.
            SecurityTestingPrameters.SetParameterValue(ConstantNames.UniqeKey, System.Guid.NewGuid().ToString().Replace("-", string.Empty));
            
            // Called directly because the PropertyChanged handler that normally calls it is
            // attached only on the next line, after CurrentStep was already set.
            OnCurrentStepChanged();
            PropertyChanged += HostViewModel_PropertyChanged;
            // Every ProgressBarItem published on the shared aggregator, this instance's own
            // included, reaches CurrentStepChangeRequest.
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);

            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnBusyCursorChanged += EventsHandler_OnBusyCursorChanged;
            EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;

            // Root is the Home item with Run, Run History and Properties children. Their Headers
            // are matched case-insensitively against menu Tags and against the strings in the
            // SelectedDCITEM setter, so renaming one needs matching changes there.
            Root = new SCMenuItem() { Header = "Home", Children = new ObservableCollection<SCMenuItem>() };

            SCMenuItem subroot = new SCMenuItem() { Header = "Run" };
            SCMenuItem subrootHistory = new SCMenuItem() { Header = "Run History" };
            SCMenuItem subroot3 = new SCMenuItem() { Header = "Properties" };
            
            Root.Children.Clear();
            Root.Children = new ObservableCollection<SCMenuItem>() { subroot, subrootHistory, subroot3 };
        }

        /// <summary>
        /// Next and Back move the wizard between page 0 and page 1; Save (the start step's) saves
        /// the plan, and Next saves it and goes on to the accounts. The busy indicator is turned
        /// off afterwards unless data is still loading.
        /// </summary>
        private async void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                // Applies the configured culture before handling. e.Tag must not be null, or
                // ToString throws and the exception is only logged.
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                string selectedmenu = (e.Tag).ToString();
                if (e.Data != null && e.Data is TestPlan)
                {
                    TestPlan plan = (TestPlan)e.Data;
                    TabModel _Model = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();

                    if (plan.Id == TestPlan.Id && _Model != null && _Model.TestPlan.Name == TestPlan.Name)
                    {
                        if (selectedmenu != null)
                        {
                            switch (selectedmenu.ToString())
                            {
                                case "Next":
                                    // The page index changes before saving and is not rolled back,
                                    // so a failed save leaves the wizard on page 1. On success,
                                    // selecting Root runs Validate again and publishes a move to
                                    // Accounts.
                                    ApplicationDispatcher.Instance.Dispatch(() => { RadWizard_SelectedPageIndex = 1; });
                                    if (await SaveAction())
                                        SelectedDCITEM = Root;
                                    break;

                                case "Save":
                                    // Save keeps the current page; the result of SaveAction is not
                                    // used here.
                                    await SaveAction();
                                    break;

                                case "Back":
                                    ApplicationDispatcher.Instance.Dispatch(() => { RadWizard_SelectedPageIndex = 0; });
                                    break;

                                case "Close":
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // The indicator is left on only while Is_BusyModel reports that data is still
                // loading.
                if (!Is_BusyModel.IsStillLoadingData)
                    Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan plan = (TestPlan)e.Data;
                TabModel _Model = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();

                if (plan.Id == TestPlan.Id && _Model != null && _Model.TestPlan.Name == TestPlan.Name)
                {
                    // An invalid plan stops here without an alert; the alert built from _message
                    // is shown by the SelectedDCITEM setter, which this path does not reach when
                    // invalid.
                    bool isValid = Validate();
                    if (!isValid)
                        return;
                    string selectedmenu = (e.Tag).ToString();
                    if (Root != null)
                    {
                        // Same routing as TabSelectionAction: Home and Reports select Root, any
                        // other Tag the child with that Header.
                        if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                            SelectedDCITEM = (Root).Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                        else
                        {
                            SelectedDCITEM = Root;
                        }
                    }
                }
            }
        }

        private SCMenuItem _root;
        public SCMenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }
        private SCMenuItem _SelectedDCITEM;

        /// <summary>
        /// Responsible for all the action related to selection of a command on left side menu and common validations
        /// </summary>
        public SCMenuItem SelectedDCITEM
        {
            get { return _SelectedDCITEM; }
            set
            {
                // The field is assigned before any check, so it holds the new item even when
                // validation fails and the setter returns without raising its change notification.
                _SelectedDCITEM = value; bool Result;
                // Root's Header is Home. Selecting it validates and, if valid, publishes a move to
                // Accounts unless the step already shows Accounts; from Accounts it republishes
                // only when NavigateToName is Container.
                if (_SelectedDCITEM.Header == Root.Header)
                {
                    if (CurrentStep == null || CurrentStep.Parameters == null)
                        return;

                    bool isValid = Validate();
                    if (!isValid)
                    {
                        // Alerts are shown only on the client, on the UI thread through
                        // ApplicationDispatcher, and the warning is logged inside the same
                        // dispatched action.
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                    Header = "Alert",
                                    Owner = (ContentControl)Application.Current.MainWindow,
                                });
                                Logger4Net.Write(LogLevel.Warn, _message);
                            });
                        }
                        return;
                    }
                    if (CurrentStep.Text.ToString().ToUpper() != "ACCOUNTS")
                    {
                        CurrentStep.NavigateToName = "ACCOUNTS";
                        EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                    }
                    else if (CurrentStep.Text.ToString().ToUpper() == "ACCOUNTS" && CurrentStep.NavigateToName == "CONTAINER")
                    {
                        CurrentStep.NavigateToName = "ACCOUNTS";
                        EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                    }
                }
                else
                {
                    // Child items are validated the same way, then each Header maps to a step
                    // name: Run to RUN, Run History to RUN HISTORY, Properties to START. A move is
                    // published only when CurrentStep's upper-cased Text differs from the target.
                    var Item = value;
                    try
                    {
                        if (CurrentStep == null || CurrentStep.Parameters == null)
                            return;

                        Result = Validate();
                        if (!Result)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                        Header = "Alert",
                                        Owner = (ContentControl)Application.Current.MainWindow,
                                    });
                                    Logger4Net.Write(LogLevel.Warn, _message);
                                });
                            }
                            return;
                        }
                        if (Item.Header.ToString().ToUpper() == "HOME")
                        {

                            if (CurrentStep.Text.ToString().ToUpper() != "ACCOUNTS")
                            {
                                CurrentStep.NavigateToName = "ACCOUNTS";
                                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                            else if (CurrentStep.Text.ToString().ToUpper() == "ACCOUNTS" && CurrentStep.NavigateToName == "CONTAINER")
                            {
                                CurrentStep.NavigateToName = "ACCOUNTS";
                                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }

                        else if (Item.Header.ToString().ToUpper() == "RUN")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN")
                            {
                                CurrentStep.NavigateToName = "RUN";
                                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        else if (Item.Header.ToString().ToUpper() == "RUN HISTORY")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN HISTORY")
                            {
                                CurrentStep.NavigateToName = "RUN HISTORY";
                                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        
                        // A separate if rather than else if; since a Header equals at most one of
                        // these strings, the outcome is the same.
                        if (Item.Header.ToString().ToUpper() == "PROPERTIES")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "START")
                            {
                                CurrentStep.NavigateToName = "START";
                                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }

                OnPropertyChanged(() => SelectedDCITEM);
            }
        }

        private void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the CurrentStep notification matters here; it reattaches the shared parameters
            // to whichever step was just selected.
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }

        private void OnCurrentStepChanged()
        {
            if (CurrentStep != null)
            {
                // Points the new step's Parameters at the shared collection, so publishing
                // CurrentStep carries this instance's unique key, plan and settings.
                CurrentStep.Parameters = SecurityTestingPrameters;
            }
        }

        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            // Items of another test plan type are ignored, as are items without Parameters.
            if (item.TPType == TPType.Security)
            {
                if (item.Parameters != null)
                {
                    //If the current view model use different parameters, we have to ignore it
                    var currentPlanKey = SecurityTestingPrameters.GetParameterStringValue(ConstantNames.UniqeKey);
                    // With two security plans open, each instance has its own key; a step
                    // published by the first carries the first key, so the second returns here.
                    if (!currentPlanKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                        return;

                    // Adopts the incoming parameters, then looks up the target step by Text
                    // ignoring case, so ACCOUNTS matches Accounts and START matches Start. An
                    // unknown name leaves CurrentStep unchanged.
                    SecurityTestingPrameters = item.Parameters;
                    var step = Temp_testPlanSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (step != null)
                    {
                        // The chosen step comes from Temp_testPlanSteps, so CurrentStep is a
                        // different object from the items in TestPlanSteps; those are only
                        // reselected by Tag in the setter.
                        CurrentStep = step;
                    }
                }
            }
        }

        public void DisposeViewModel()
        {
            Dispose();
        }

        public void OnViewModelLoaded()
        {
            // Reattaches the shared parameters to the current step. The close handler is attached
            // here, so each call adds one more subscription to OnTPClosed.
            CurrentStep.Parameters = SecurityTestingPrameters;
            
            EventsHandler.OnTPClosed += EventsHandler_OnTPClosed;
        }

        public void RefreshModelLoaded()
        {
        }

        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            // e.Close is set to true first; only unsaved data on this plan can turn it back to
            // false.
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan plan = (TestPlan)e.Data;
            TabModel _Model = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();

                if (plan.Id == TestPlan.Id && _Model != null && _Model.TestPlan.Name == TestPlan.Name)
                {
                    e.Close = true;
                    if (TestPlan.Has_UnsavedData)
                    {
                        // When the whole application is closing no dialog is shown; the plan stays
                        // open and HasUnsavedData is reported back on the event args.
                        if (!e.isApplicationClose)
                        {
                            DialogParameters parameters = new DialogParameters();
                            parameters.Owner = (ContentControl)Application.Current.MainWindow;
                            parameters.DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
                            parameters.Content = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV383").ToString();
                            // The user's choice is written onto the same event args object in the
                            // callback. Confirm waits for the answer, so the check of e.Close
                            // below runs after the dialog has closed.
                            parameters.Closed = (object s, WindowClosedEventArgs args) =>
                            {
                                // Only an explicit true result closes the plan and clears its
                                // unsaved flag; false or null keeps it open with the flag set.
                                if (args.DialogResult == true && args.DialogResult != null)
                                {
                                    e.Close = true;
                                    TestPlan.Has_UnsavedData = false;
                                }
                                else
                                {
                                    e.Close = false;
                                    TestPlan.Has_UnsavedData = true;
                                }
                            };
                            RadWindow.Confirm(parameters);
                        }
                        else
                        {
                            TestPlan.Has_UnsavedData = true;
                            e.Close = false;
                            e.HasUnsavedData = true;
                        }
                    }
                    // Closing cancels the shared CancellationTokenSource, detaches the
                    // menu-selection and close handlers, then disposes the view model.
                    if (e.Close)
                    {
                        Task_Canceller.Cancel();
                        UnInitializeData();
                        Dispose();
                    }
                }
            }
        }

        private CancellationTokenSource _Task_Canceller;

        /// <summary>
        /// Created on first read and cancelled in EventsHandler_OnTPClosed when this plan's tab
        /// closes.
        /// </summary>
        public CancellationTokenSource Task_Canceller
        {
            get
            {
                if (_Task_Canceller == null)
                {
                    _Task_Canceller = new CancellationTokenSource();
                }
                return _Task_Canceller;
            }
            set
            {
                _Task_Canceller = value;
                OnPropertyChanged(() => Task_Canceller);
            }
        }

        private void UnInitializeData()
        {
            // Removes the handlers for the menu-selection and close events from the static
            // EventsHandler.
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnTPClosed -= EventsHandler_OnTPClosed;
        }

        #region Action Commands

        /// <summary>
        /// Each command property below creates its DelegateCommand on first read and returns the
        /// same instance afterwards.
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunHistoryCommand;

        public Selvivik.Common.Command.DelegateCommand<object> OpenRunHistoryCommand
        {
            get
            {
                if (_OpenRunHistoryCommand == null)
                {
                    _OpenRunHistoryCommand = new Selvivik.Common.Command.DelegateCommand<object>(OpenRunHistoryAction);
                }

                return _OpenRunHistoryCommand;
            }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _OpenRunCommand;

        public Selvivik.Common.Command.DelegateCommand<object> OpenRunCommand
        {
            get
            {
                if (_OpenRunCommand == null)
                {
                    _OpenRunCommand = new Selvivik.Common.Command.DelegateCommand<object>(OpenRunAction);
                }

                return _OpenRunCommand;
            }
        }

        private DelegateCommand _PropertiesCommand;

        public DelegateCommand PropertiesCommand
        {
            get
            {
                if (_PropertiesCommand == null)
                {
                    _PropertiesCommand = new DelegateCommand(PropertiesAction);
                }

                return _PropertiesCommand;
            }
        }

        private Selvivik.Common.Command.DelegateCommand<object> _OpenHomeActionCommand;

        public Selvivik.Common.Command.DelegateCommand<object> OpenHomeActionCommand
        {
            get
            {
                if (_OpenHomeActionCommand == null)
                {
                    _OpenHomeActionCommand = new Selvivik.Common.Command.DelegateCommand<object>(OpenHomeAction);
                }

                return _OpenHomeActionCommand;
            }
        }


        private Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;

        /// <summary>
        /// The parameter is a string such as Next, Back, Save or Close; StartNavigationAction
        /// changes the wizard page and forwards the string as an event.
        /// </summary>
        public Selvivik.Common.Command.DelegateCommand<string> StartNavigationCommand
        {
            get
            {
                if (_startnavigationCommand == null)
                {
                    _startnavigationCommand = new Selvivik.Common.Command.DelegateCommand<string>(StartNavigationAction);
                }

                return _startnavigationCommand;
            }
        }

        private int _RadWizard_SelectedPageIndex;

        /// <summary>
        /// Page of the start wizard; this class sets only 0 for Back and 1 for Next, each time
        /// through ApplicationDispatcher.
        /// </summary>
        public int RadWizard_SelectedPageIndex
        {
            get { return _RadWizard_SelectedPageIndex; }
            set
            {
                _RadWizard_SelectedPageIndex = value;
                OnPropertyChanged(() => RadWizard_SelectedPageIndex);
            }
        }


        private void StartNavigationAction(string item)
        {

            // Marks the refusal path, so the finally block leaves alone the busy indicator of the
            // operation already running.
            bool busyRefused = false;
            try
            {

                if (Is_BusyModel.IsBusy)
                {
                    busyRefused = true;
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                           
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }


                // Next and Back switch the page here; Save and Close make no local change. Every
                // call that is not refused then raises OnStartMenuSelectionChanged, whose handler
                // saves on Next and Save.
                if (item != null)
                {
                    switch (item.ToString())
                    {
                        case "Next":
                            ApplicationDispatcher.Instance.Dispatch(() => { RadWizard_SelectedPageIndex = 1; });
                            break;

                        case "Back":
                            ApplicationDispatcher.Instance.Dispatch(() => { RadWizard_SelectedPageIndex = 0; });
                            break;

                        case "Close":
                            break;

                        default:
                            break;
                    }
                }

                // Raised on the static EventsHandler, so every open view model receives it; each
                // handler filters by plan.
                EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = this.TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
               
                if (!busyRefused && !Is_BusyModel.IsStillLoadingData)
                    Is_BusyModel.SetBusyIndicator(false);
            }
        }

        private async void OpenHomeAction(object obj)
        {
            try
            {
             
                // Refuses while busy, like the other actions. Otherwise it raises
                // OnPerformanceTPSave named Start, then a Home menu selection that routes through
                // EventsHandler_OnMenuSelectionChanged to SelectedDCITEM = Root and, when valid,
                // to the Accounts step.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                           
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }
                else
                {
                  
                    EventsHandler.RaiseOnPerformanceTPSave(this, new CommonEventArgs() { Name = "Start", Data = TestPlan });                   
                    EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = this.TestPlan });
                }
                return;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }


        private SecurityModelCollection _Accounts_Model_Collection;

        /// <summary>
        /// Rows saved by SaveTestCases; created empty on first read.
        /// </summary>
        public SecurityModelCollection Accounts_Model_Collection
        {
            get
            {
                if (_Accounts_Model_Collection == null)
                {
                    _Accounts_Model_Collection = new SecurityModelCollection();
                }
                return _Accounts_Model_Collection;
            }
            set
            {
                _Accounts_Model_Collection = value;
                OnPropertyChanged(() => Accounts_Model_Collection);
            }
        }

        

       

        private async Task SaveTestCases()
        {
            // Skipped on the server unless the server is running a benchmark.
            if (GlobalSharedData.Instance.IsServer && !GlobalSharedData.Instance.IsBenchmark)
                return;
            int maxDegree = 0;
            // SaveRecordsInParallel from configuration sets the row parallelism. A non-numeric
            // value or 0 becomes 1, one row at a time; 4 allows up to four rows at once; in .NET,
            // -1 means no limit.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDegree);
            ParallelOptions options = new ParallelOptions();
            options.MaxDegreeOfParallelism = maxDegree == 0 ? 1 : maxDegree;
          
            bool failed = false;
            // Parallel.ForEach returns only after every row is processed. The shared flag is only
            // ever set to true, so concurrent writes cannot undo each other.
            Parallel.ForEach(Accounts_Model_Collection, options, model => { if (!SaveTestCases(model)) failed = true; });

         

            // The plan is marked as having no unsaved data only when every row was saved. Row
            // errors are logged inside the per-row save and reported here as one failure.
            if (!failed)
                TestPlan.Has_UnsavedData = false;
            OnPropertyChanged(() => Accounts_Model_Collection);
            // Throwing lets SaveAction's catch turn the failure into a false result.
            if (failed)
                throw new InvalidOperationException("One or more account rows could not be saved.");

        }


        /// <summary>
        /// Saves one account row. Tc_Id 0 means a new row to insert, and a positive Tc_Id means an
        /// existing row to update. A negative Tc_Id matches neither branch and is skipped.
        /// Returns false when the save failed.
        /// </summary>
        bool SaveTestCases(SecurityModel model)
        {
            try
            {
                if (model.Tc_Id == 0)
                {
                  
                        // Inserts and updates both pass the plan and the selected user. Inserts
                        // mark the row saved; updates clear IsDirty, and every row with a positive
                        // Tc_Id is updated whether or not it was dirty.
                        DBHelper.SaveAccounts(TestPlan, Selected_bIUser, model);
                        model.IsSaved = true;
                  
                }

                else if (model.Tc_Id > 0)
                {
                    DBHelper.UpdateAccounts(TestPlan, Selected_bIUser,  model);
                    model.IsDirty = false;
                   
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// To save testplan data
        /// </summary>
        private async Task SaveTestPlanData()
        {
            // Cleared first, so an exception during the save leaves the step marked unsaved.
            CurrentStep.IsSaved = false;
            if (TestPlan != null)
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

                    
                    // The plan is read back from the step parameters; the as cast gives null when
                    // the stored value is not a TestPlan. Assigning through the property also
                    // reruns SetGroupsSelection.
                    TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
                    // Settings are loaded from the plan's stored settings text before the
                    // connection is overridden below.
                    Settings.LoadSettings(TestPlan.Settings.ToString());
                    // The plan's stored settings name the connection chosen before; the run takes the one chosen now.
                    Settings.BIModel = Selected_bIConnection;
                    Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
                    Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
                    TestPlanActionDetails modeldetails = new TestPlanActionDetails() 
                    {
                        TPAction = TestPlanAction.None , TestPlan = this.TestPlan
                    };
                    // The parent is found by TestPlanId in the tree and must exist. A plan not yet
                    // among its children is added, otherwise updated; OnSave is raised with the
                    // plan as sender before the database write.
                    TestPlan parentPlan = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                    if (parentPlan.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault() == null)
                    {
                        modeldetails.TPAction = TestPlanAction.Add;
                        EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = modeldetails });
                        TestPlanManager.SaveToDataBase(TestPlan);
                    }
                    else
                    {
                        modeldetails.TPAction = TestPlanAction.Update;
                        EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = modeldetails });
                        TestPlanManager.UpdateToDatabase(TestPlan);

                    }
                    // Set only after the database call has returned, and then the saved plan and
                    // settings are written back to the shared parameters.
                    CurrentStep.IsSaved = true;

                    CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, this.TestPlan);
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, this.Settings);
                    Is_BusyModel.ChangeMessage("Saved test plan data..");
                }
            }
        }

        private bool Validate()
        {
            // Collects every failure instead of stopping at the first, one message per line. For a
            // connection with an empty Url and no selected group, two lines are appended and false
            // is returned.
            bool response = true;


            StringBuilder builder = new StringBuilder("");

            if (Selected_bIConnection != null)
            {
                // Name, Url and UserName are trimmed before the empty check, so whitespace-only
                // values fail; Trim needs them to be non-null.
                if (string.IsNullOrEmpty(Selected_bIConnection.Name.Trim()))
                {
                    builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
                    response = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.Url.Trim()))
                {
                    builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
                    response = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.UserName.Trim()))
                {
                    builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
                    response = false;
                }

                // The impersonation and act-as user names are required only when those options are
                // switched on.
                if (Selected_bIConnection.IsImpersonate && string.IsNullOrEmpty(Selected_bIConnection.ImpersonateUserName.Trim()))
                {
                    builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString());
                    response = false;
                }

                if (Selected_bIConnection.IsActAs && string.IsNullOrEmpty(Selected_bIConnection.ActAsUserName.Trim()))
                {
                    builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString());
                    response = false;
                }
            }
            else
            {
                // A null connection adds one message in place of the field checks.
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV209").ToString());
                response = false;
            }
          
            if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                response = false;
            }

            // At least one access group must be selected; GroupsCollection must be set, which
            // SetGroupsSelection does on the client.
            if (GroupsCollection.Where(g => g.IsSelected == true).ToList().Count == 0)
            {
                builder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                response = false;
            }

            if (!response)
            {
                _message = builder.ToString();
            }



            return response;
        }

        public async Task<bool> SaveAction()
        {
            // Stays false unless both saves complete; the early exits are the server, a failed
            // validation, a duplicate name and any exception.
            bool ReturnFlag = false;
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return ReturnFlag;

                if (!Validate())
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                            Logger4Net.Write(LogLevel.Warn, _message);
                        });
                    }
                    return ReturnFlag;
                }

                if (!GlobalSharedData.Instance.IsServer)
                {
                    // Names are compared trimmed and upper-cased among the children of the plan's
                    // parent. A new plan clashes with any sibling, an existing one only with
                    // siblings that have another Id; a sibling named Plan A blocks a new plan
                    // named " plan a ".
                    TestPlan_Collection TestPlan_Collection = TreeModelData.Instance.TestPlanCollection;
                    TestPlan test_Plan_in_Collection = TestPlan_Collection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                    TestPlan tpInCollectionTest = test_Plan_in_Collection.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
                    if (tpInCollectionTest == null)
                    {
                        TestPlan existingtp = test_Plan_in_Collection.Children.Where(s => (s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim())).FirstOrDefault();
                        if (existingtp != null)
                        {
                            ReturnFlag = false;
                           
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                              
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString().ToString() },
                                    Header = "Alert",
                                    Owner = (ContentControl)Application.Current.MainWindow,
                                });
                            });
                            return ReturnFlag;
                        }
                    }
                    else
                    {
                        TestPlan existingtp = test_Plan_in_Collection.Children.Where(s => s.Id != TestPlan.Id && (s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim())).FirstOrDefault();
                        if (existingtp != null)
                        {
                            ReturnFlag = false;
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString().ToString() },
                                    Header = "Alert",
                                    Owner = (ContentControl)Application.Current.MainWindow,
                                });
                            });
                            return ReturnFlag;
                        }
                    }
                }
                Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                // The busy indicator and event are set only now, after the checks. The finally
                // block runs for every exit from the try, the early returns above included, so
                // those also clear the indicator and raise IsBusy false.
                Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });


                // Plan data is awaited before account rows, so rows are saved only after the plan
                // save finished without throwing; an exception from either reaches the catch and
                // leaves the result false.
                await Task.Run(() => SaveTestPlanData());

                await Task.Run(() => SaveTestCases());


                ReturnFlag = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
            }

            // Task.FromResult wraps the flag in a completed task, so this await returns it at
            // once.
            return await Task.FromResult(ReturnFlag);
        }

        /// <summary>
        /// Opens Run History action
        /// </summary>
        /// <param name="obj">none</param>
        private void OpenRunHistoryAction(object obj)
        {
            bool startedBusy = false;
            try
            {
                // Nothing happens without a current step and its parameters.
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                
                // The busy check comes before this method sets busy itself; the finally block
                // clears busy only when this method set it.
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }
                

                startedBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                // Run History matches the Temp_testPlanSteps entry by Text ignoring case; the plan
                // is stored in the parameters so the receiver reads the current one.
                CurrentStep.NavigateToName = "Run History";
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, this.TestPlan);
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (startedBusy)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// SetBusy turns true only once this action sets the busy indicator, so the early returns
        /// leave another operation's busy indicator on.
        /// </summary>
        private async void OpenRunAction(object obj)
        {
            bool SetBusy = false;
            try
            {
                // Nothing happens without a current step and its parameters.
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }

                SetBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = true });

                // Run resolves to the Run step in CurrentStepChangeRequest; the current plan goes
                // along in the shared parameters.
                CurrentStep.NavigateToName = "Run";
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, this.TestPlan);
                EventAggManager.Publish(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (SetBusy)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = TestPlan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Opens properties action
        /// </summary>
        private async void PropertiesAction()
        {
            try
            {
                // Client only; like the other actions it refuses while busy.
                if (GlobalSharedData.Instance.IsServer)
                    return;

                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {

                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock() { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = (ContentControl)Application.Current.MainWindow,
                            });
                        });
                    }
                    return;
                }
                
                // SaveAction runs through Task.Run, and its alerts reach the UI through
                // ApplicationDispatcher. Only a successful save raises OnPropertiesOpenChanged
                // with Tag Home and this plan.
                bool ret = await Task.Run(() => SaveAction());

                if (ret)
                {
                    CommonEventArgs eventArgs = new CommonEventArgs();
                    {
                        eventArgs.Tag = "Home";
                        eventArgs.Data = this.TestPlan;
                        EventsHandler.RaiseOnPropertiesOpenChanged(this, eventArgs);
                    }
                }
               
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }
        #endregion
    }
}
