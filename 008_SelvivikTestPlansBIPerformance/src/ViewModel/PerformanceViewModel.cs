/*
 * Drives a four-step performance test plan editor (Start, Add Pages, Run, Run History). It holds
 * the plan, the chosen BI connection and user, and the access group and notification selections,
 * and saves them. Navigation runs in a loop: a menu choice sets SelectedDCITEM, which validates
 * and publishes CurrentStep with a NavigateToName on the shared event aggregator.
 * CurrentStepChangeRequest picks that up, checks the unique key and switches CurrentStep, whose
 * change notification leads to OnCurrentStepChanged and ShowStep. The parameter collection
 * PerformanceTestingPrameters is attached to whichever step is current and carries the plan,
 * groups, settings and key. Global events are filtered by plan Id and the selected tab.
 */
using Selvivik.CommonControls.Model.Performance;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.Common.Configuration;
using Selvivik.TestPlans.BIPerformance.Data;
using Selvivik.Entities;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using Telerik.Windows.Data;
using Telerik.Windows.Controls;
using DBHelper = Selvivik.TestPlans.BIPerformance.Data.DBHelper;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;
using Selvivik.Common.Logging;
using System.Windows.Controls;
using System.Text;
using System.Windows;

using Selvivik.TestPlans.BIPerformance.Behaviors;
using Selvivik.TestPlans.BIPerformance.Views;

using Selvivik.Lib;

using Selvivik.Common.Command;

using Selvivik.Common.Behaviors;

using Selvivik.Data;


#region NameSpace - Selvivik.TestPlans.BIPerformance.ViewModel

namespace Selvivik.TestPlans.BIPerformance.ViewModel
{
    /// <summary>
    /// MEF builds this class through the parameterless constructor marked ImportingConstructor.
    /// ShowStep calls the same load and refresh hooks (OnViewModelLoaded, RefreshModelLoaded) on
    /// each step view's DataSource that this class exposes through IViewModel.
    /// </summary>
    public  class PerformanceViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Global Variables
        /// <summary>
        /// Starts as an empty plan, so members that dereference TestPlan before the setter runs,
        /// such as the Settings getter or ValidateTpData, have an object to read.
        /// </summary>
        TestPlan _testPlan = new TestPlan();
        /// <summary>
        /// OnCurrentStepChanged attaches this collection to the current step.
        /// CurrentStepChangeRequest replaces it with the collection that came back on a published
        /// step. It carries the unique key, the plan, the groups and the settings.
        /// </summary>
        private ParametersCollection _PerformanceTestingPrameters;
        /// <summary>
        /// Filled by ValidateTpData only when validation fails. It is never cleared, so between
        /// failures it still holds the text of the last failure.
        /// </summary>
        private string _message = string.Empty;
        #endregion Global Variables

        #region Properties

        #region Parameters

        //choose the rany filters
        public ParametersCollection PerformanceTestingPrameters
        {
            get
            {
                // Created on first read, so the SetParameterValue calls in the constructor and in
                // the TestPlan and GroupsCollection setters never see a null collection.
                if (_PerformanceTestingPrameters == null)
                {
                    _PerformanceTestingPrameters = new ParametersCollection();
                }
                return _PerformanceTestingPrameters;
            }
            set
            {
                // Replacing the whole collection is how CurrentStepChangeRequest adopts the
                // parameters carried by a published step. The next OnCurrentStepChanged then
                // attaches the new collection to the step.
                _PerformanceTestingPrameters = value;
                OnPropertyChanged(() => PerformanceTestingPrameters);
            }
        }


        /// <summary>
        /// Built afresh on every read from the first root of TreeModelData's collection, keeping
        /// only its children whose software type is not PMD. An empty tree gives an empty
        /// collection, and each read hands bindings a new instance.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                var col_collection = new BIModelCollection();
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    var col = TreeModelData.Instance.Collection.FirstOrDefault().Children.Where(c => !c.BI_Type.softwareType.Equals(BISoftware.PMD)).ToList();
                    if (col != null)
                    {
                        col_collection = new BIModelCollection(col);
                    }
                    return col_collection;
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Get or set  test plan object
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            // Order matters here. The plan is stored and copied to TestPlan_Details and the
            // parameters before SetGroupsSelection runs, because that method reads TestPlan.Id and
            // TestPlan.BIModel. This setter raises no change notification for TestPlan itself.
            set
            {
                _testPlan = value;
                base.TestPlan_Details = _testPlan;
                PerformanceTestingPrameters.SetParameterValue(ConstantNames.TestPlan, _testPlan);
                SetGroupsSelection();
            }
        }
        #endregion
        #region  AccessGroups
        AccessGroupsModelCollection _groupsCollection;
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            // Also written into the shared parameters, so the steps read the same group objects
            // whose IsSelected flags this view model edits.
            set
            {
                _groupsCollection = value;
                PerformanceTestingPrameters.SetParameterValue(ConstantNames.GroupsCollection, _groupsCollection);
                OnPropertyChanged(() => GroupsCollection);
            }

        }

        //----Setting the group list ---
        void SetGroupsSelection()
        {
            // On the server nothing is loaded, and GroupsCollection keeps whatever it held before
            // (null if it was never set).
            if (GlobalSharedData.Instance.IsServer)
                return;
            // Starts from every access group of the logged-in user. The selection flags are then
            // set below from the groups stored for this plan.
            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection col = new AccessGroupsModelCollection();
            // An Id of 0 means the plan has not been stored, so there are no saved groups to fetch
            // and col stays empty.
            if (TestPlan != null && TestPlan.Id != 0)
            {
                if (TestPlan.BIModel == null)
                {
                    // The repository is assigned on BIModel for the database lookup, so an empty
                    // model is created first when the plan has none.
                    TestPlan.BIModel = new BIModel();
                }
                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                col = DBManager.GetTestPlanGroups(TestPlan);

            }
            // If the plan has no stored groups (a new plan, or a saved plan with none), every
            // group is selected by default. Example: a new plan with user groups {1,2,3} starts
            // with all three ticked.
            if (col.Count == 0 && GroupsCollection != null)
            {
                GroupsCollection.Where(g => !g.IsSelected).ToList();
                foreach (var item in GroupsCollection)
                {
                    item.IsSelected = true;
                }

            }
            else if (GroupsCollection != null)
            {
                // Otherwise a group is ticked only if its GroupId is among the stored ones.
                // Example: user groups {1,2,3} with stored {2} leaves only group 2 ticked.
                foreach (var model in GroupsCollection)
                {
                    var _model = col.Where(g => g.GroupId == model.GroupId).FirstOrDefault();
                    if (_model != null)
                        model.IsSelected = true;
                    else
                        model.IsSelected = false;

                }
            }
            // Raised again because the IsSelected flags were changed after the setter's own
            // notification.
            OnPropertyChanged(() => GroupsCollection);
        }
        #endregion
        #region Notification
        private ICollectionView notify;
        /// <summary>
        /// Built once, from TreeModelData's notifications for the plan current at first read. It is
        /// not rebuilt when TestPlan changes later.
        /// </summary>
        public ICollectionView Notify        {
            get
            {
                if (notify == null)
                {
                    var notifyModel = TreeModelData.Instance.GetNotificaitons(TestPlan);
                    var col = new ObservableCollection<Notification>();
                    foreach (var r in notifyModel)
                    {
                        var Notification = new Notification();
                        // Only the exact value "Y" marks a subscriber. Any other value, including
                        // null, yields an Unsubscribed entry.
                        if (r.EMAIL_SUBSCRIPTION == "Y")
                        {
                            col.Add(new Notification(r.NAME, r.EMAIL_ADDRESS, Notification.NotificationType.Subscribed, r.ID, TestPlan));

                        }
                        else
                        {
                            col.Add(new Notification(r.NAME, r.EMAIL_ADDRESS, Notification.NotificationType.Unsubscribed, r.ID, TestPlan));
                        }
                    }
                    // The list is wrapped in Telerik's QueryableCollectionView so view controls
                    // bind to an ICollectionView over it.
                    notify = new QueryableCollectionView(col);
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
        /// Returns the save notify command.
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
        /// Save action
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                {
                    return;
                }
                await SaveTestPlanData();
                var e = new CommonEventArgs();
                // The view that was built from the notification list is passed on, so listeners
                // get the same Notification objects the grid edits.
                e.Tag = this.Notify;
                e.Plan = this.TestPlan;
                EventsHandler.RaiseOnNotifySave(this, e);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
        }
        #endregion

        /// <summary>
        /// Get or set bi object
        /// </summary>
        BIModel _selected_bIConnection = new BIModel();
        public BIModel Selected_bIConnection
        {
            get { return _selected_bIConnection; }
            set
            {
                // The plan's BIModel follows the selection, even when it is null. UserCollection
                // is notified because it is derived from this connection's Mapping.
                _selected_bIConnection = value;
                OnPropertyChanged(() => Selected_bIConnection);
                TestPlan.BIModel = value;
                if (value != null)
                    Logger4Net.Write(LogLevel.Debug, value.Name + " selected.");
                OnPropertyChanged(() => UserCollection);
            }
        }

        /// <summary>
        /// Get the bi user collection
        /// </summary>
        public BIModelCollection UserCollection
        {
            get
            {
                // Computed on each read. Without a connection or a Mapping, the result is an empty
                // collection rather than null.
                if (Selected_bIConnection != null && Selected_bIConnection.Mapping != null)
                {
                    return TreeModelData.Instance.GetUserCollection(Selected_bIConnection.Mapping);
                }
                else
                {
                    return new BIModelCollection();
                }
            }
        }

        /// <summary>
        /// Get or set bi object
        /// </summary>
        BIModel _selected_bIUser = new BIModel();
        public BIModel Selected_bIUser
        {
            get { return _selected_bIUser; }
            set
            {
                // The user is stored on the plan as BIModelTwo. When it is not null, it is also
                // put into the current step's parameters, where SaveTestCases reads it back as
                // SelectedBIUser. This needs CurrentStep to be set, which the constructor does.
                _selected_bIUser = value;
                OnPropertyChanged(() => Selected_bIUser);
                TestPlan.BIModelTwo = value;
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Debug, value.Name + " selected.");
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIUser, _selected_bIUser);
                    // Marks the step as changed. SaveTestPlanData sets IsSaved back to true only
                    // after a successful store.
                    CurrentStep.IsSaved = false;
                }
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                // The four steps and their view controls are created once, on first read.
                // CurrentStepChangeRequest matches NavigateToName against Text, ignoring case, so
                // "ADD PAGES" finds "Add Pages" and "Run" finds "Run".
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    _testPlanSteps.Add(new ProgressBarItem { Id = 1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.Performance, Control = new StartView() });
                    _testPlanSteps.Add(new ProgressBarItem { Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Pages", Progress = 50, TPType = TPType.Performance, Control = new SelectPages() });
                    _testPlanSteps.Add(new ProgressBarItem { Id = 3, Tab_id = 2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.Performance, Control = new RunView() });
                    _testPlanSteps.Add(new ProgressBarItem { Id = 4, Tab_id = 3, IsEnabled = true, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.Performance, Control = new RunHistory() });
                    // ColumnCount is set to 4 here and then to 3 below, so 3 is the value that
                    // sticks.
                    ColumnCount = _testPlanSteps.Count;

                    // The tab strip gets only the first three steps, and their Text carries arrow
                    // separators. Lookups by Text therefore work only on TestPlanSteps, while the
                    // CurrentStep setter matches both lists by Tag.
                    TestPlanSteps_Tab.Add(new ProgressBarItem {Id = 1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start       >  ", Progress = 25, TPType = TPType.Performance });
                    TestPlanSteps_Tab.Add(new ProgressBarItem {Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Pages       >  ", Progress = 50, TPType = TPType.Performance });
                    TestPlanSteps_Tab.Add(new ProgressBarItem { Id = 3, Tab_id = 2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.Performance });
                    ColumnCount = 3;
                }
                return _testPlanSteps;
            }
        }

        // tab panel on properties
        private ObservableCollection<ProgressBarItem> _testPlanSteps_Tab;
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
                    _testPlanSteps_Tab = value;
                    OnPropertyChanged(() => TestPlanSteps_Tab);
                }
            }
        }

        private ProgressBarItem _currentStep;
        public ProgressBarItem CurrentStep
        {
            get
            {
                return _currentStep;
            }
            set
            {
                // Both lists are cleared and the entry with the same Tag is selected. Run History
                // has no tab entry, so for it the tab lookup returns null and throws. The empty
                // catch then leaves no tab selected while the step list is correct. A null value
                // fails the same way before any selection.
                _currentStep = value;
                try
                {
                    TestPlanSteps.ToList().ForEach(c => c.IsSelected = false);
                    TestPlanSteps.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;

                    TestPlanSteps_Tab.ToList().ForEach(c => c.IsSelected = false);
                    TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                }
                catch
                {

                }
                // HostViewModel_PropertyChanged turns this notification into OnCurrentStepChanged
                // once the constructor has subscribed it.
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Get or set Performance settings
        /// </summary>
        PerformanceSettings _settings;
        public PerformanceSettings Settings
        {
            get
            {
                // Created on first read. For a new plan whose BI type is Tableau or Power BI,
                // ParallelReports starts at 1. That check reads TestPlan.BIModel.BI_Type, so a new
                // plan needs its BIModel set before Settings is first read.
                if (_settings == null)
                {
                    _settings = new PerformanceSettings();
                    if (TestPlan.IsNew)
                    {
                        if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.POWER_BI)
                        {
                            _settings.ParallelReports = 1;
                        }
                    }
                }
                return _settings;
            }
            set
            {
                // The object is also stored in the current step's parameters. The readers there
                // call ToString on whatever is stored and pass the result to LoadSettings.
                _settings = value;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        /// <summary>
        /// Starts at 2 until TestPlanSteps is first built and sets it to 3. The setter raises a
        /// notification only when the value changes.
        /// </summary>
        private int _columnCount = 2;
        public int ColumnCount
        {
            get
            {
                return _columnCount;
            }
            set
            {
                if (_columnCount != value)
                {
                    _columnCount = value;
                    OnPropertyChanged(() => ColumnCount);
                }
            }
        }
        #endregion Properties

        #region Commands

        #region Tab Selection Command

        private Selvivik.Common.Command.DelegateCommand<object> _TabSelectionCommand;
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
        /// obj must be a ProgressBarItem. Its Tag selects the matching entry of TestPlanSteps
        /// (CurrentStep is not changed) and is then mapped to a menu item. "Home" and "Reports" map
        /// to Root; any other Tag maps to the child of Root with the same header, ignoring case.
        /// </summary>
        private void TabSelectionAction(object obj)
        {
            {
                string selectedmenu = (((ProgressBarItem)obj).Tag.ToString());
                TestPlanSteps.ToList().ForEach(c => c.IsSelected = false);
                TestPlanSteps.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;
                if (Root != null)
                {
                    if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                    {
                        // The Tag must name a child of Root ("Run", "Run History" or
                        // "Properties"). A null result would reach the SelectedDCITEM setter,
                        // which reads its Header. Example: Tag "Run" selects the Run child, and
                        // the setter then publishes NavigateToName "RUN".
                        this.SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                    }
                    else
                    {
                        SelectedDCITEM = Root;
                    }
                }
            }
        }

        #endregion Tab Selection Command
        private bool _menu_enabled = true;
        public bool Menu_Enabled
        {
            get { return _menu_enabled; }
            set
            {
                _menu_enabled = value;
                OnPropertyChanged(() => Menu_Enabled);
            }
        }

        /// <summary>
        /// Raised globally for every open plan. Only an event whose TestPlan has this plan's Id,
        /// while the selected tab shows a plan with this plan's Name, is acted on. For that event
        /// Menu_Enabled becomes the opposite of IsBusy.
        /// </summary>
        private void EventsHandler_OnBusyCursorChanged(object sender, Common.Events.CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan testPlan_args = (TestPlan)e.Data;

                TabModel tm_selcted = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (testPlan_args.Id == TestPlan.Id && tm_selcted != null && tm_selcted.TestPlan.Name == TestPlan.Name)
                {

                    Menu_Enabled = true;
                    if (Convert.ToBoolean(e.IsBusy))
                    {
                        Menu_Enabled = false;
                    }
                }
            }
        }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PerformanceViewModel class
        /// </summary>
        [ImportingConstructor]
        public PerformanceViewModel()
        {
            // Reading TestPlanSteps here builds the steps. OnCurrentStepChanged is called by hand
            // because the PropertyChanged subscription below does not exist yet when this
            // assignment raises its notification.
            CurrentStep = TestPlanSteps.FirstOrDefault();
			// The key is a new GUID written without dashes (32 hex digits). Every instance
			// receives every published step, and CurrentStepChangeRequest compares this key to
			// ignore steps that belong to other plan instances.
			PerformanceTestingPrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));

            // At this point the step gets the shared parameters, but ShowStep returns at once,
            // because _isViewLoaded stays false until OnViewModelLoaded.
            OnCurrentStepChanged();
			this.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.HostViewModel_PropertyChanged);
			// Steps published by any instance on the shared aggregator reach
			// CurrentStepChangeRequest here, so the filtering is done there.
			EventAggManager.Subscribe<ProgressBarItem>(this.CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
            EventsHandler.OnMenuSelectionChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnMenuSelectionChanged);
            EventsHandler.OnBusyCursorChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnBusyCursorChanged);
            EventsHandler.OnStartMenuSelectionChanged += new EventHandler<CommonEventArgs>(EventsHandler_OnStartMenuSelectionChanged);
            // The menu headers must match the tab Tags and the strings used in SelectedDCITEM
            // ("Home", "Run", "Run History", "Properties"), because lookups compare them by name.
            Root = new PerfMenuItem { Header = "Home", Children = new ObservableCollection<PerfMenuItem>() };
            PerfMenuItem _run = new PerfMenuItem() { Header = "Run" };
            PerfMenuItem _RunHistory = new PerfMenuItem() { Header = "Run History" };
            PerfMenuItem _Properties = new PerfMenuItem() { Header = "Properties" };
            Root.Children.Clear();
            Root.Children = new ObservableCollection<PerfMenuItem>() { _run, _RunHistory, _Properties };
        }
        #endregion Constructor

        ///-- This event is used to navigate through next previous and close
        private void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                // Handles the Next, Back and Close events raised by StartNavigationAction. For the
                // instance that raised the event, this sets the wizard page a second time, to the
                // same value.
                Selvivik.Common.Configuration.ConfigurationHelper.SetCultureSettings();
                // A null Tag throws here; the exception is logged by the catch, and the finally
                // still runs.
                var selectedmenu = ((object)e.Tag).ToString();
                if (e.Data != null && e.Data is TestPlan)
                {
                    TestPlan testPlan_args = (TestPlan)e.Data;

                    TabModel tm_selcted = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                    // Same filter as the busy handler: the event's plan Id must match this plan,
                    // and the selected tab must show a plan with this plan's Name.
                    if (testPlan_args.Id == TestPlan.Id && tm_selcted != null && tm_selcted.TestPlan.Name == TestPlan.Name)
                    {
                        if (selectedmenu != null)
                        {

                            switch (selectedmenu.ToString())
                            {
                                case "Next":
                                    {
                                        // The page index is set through the dispatcher, so the
                                        // bound wizard changes on the UI thread whatever thread
                                        // raised the event.
                                        ApplicationDispatcher.Instance.Dispatch(() => { this.RadWizard_SelectedPageIndex = 1; });
                                    }
                                    break;
                                case "Back":
                                    {
                                        ApplicationDispatcher.Instance.Dispatch(() => { this.RadWizard_SelectedPageIndex = 0; });


                                    }
                                    break;

                                case "Close": break;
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
                // Clears the busy indicator after any navigation event unless data is still being
                // loaded, including when the event belonged to another plan.
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        ///--This event is used to control the navigation with relation to next previous and close
        private async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            // Raised, for example, by OpenHomeAction with Tag "Home". After the plan filter, an
            // invalid plan stops the handler silently; the reason goes only into _message, and no
            // alert is shown here.
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan testPlan_args = (TestPlan)e.Data;

                TabModel tm_selcted = TreeModelData.Instance.TabsData.Where(r => r.IsSelected).FirstOrDefault();
                if (testPlan_args.Id == TestPlan.Id && tm_selcted != null && tm_selcted.TestPlan.Name == TestPlan.Name)
                {
                    var selectedmenu = ((System.Object)((CommonEventArgs)e).Tag).ToString();
                    bool status = ValidateTpData();
                    if (!status)
                    {

                        return;
                    }

                    if (Root != null)
                    {
                        if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                        {

                            // Same mapping as TabSelectionAction: "Home" and "Reports" map to
                            // Root, and other tags map to the child of Root with the same header.
                            // Setting SelectedDCITEM then validates again and publishes the
                            // navigation.
                            this.SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                        }
                        else
                        {
                            SelectedDCITEM = Root;
                        }
                    }

                }

            }
        }
        #region Validate Tp Data
        //For validate the test plan
        private bool ValidateTpData()
        {
            bool status = true;
            StringBuilder tp_message = new StringBuilder("");
            if (Selected_bIConnection != null)
            {

                if (string.IsNullOrEmpty(Selected_bIConnection.Name.Trim()))
                {
                    tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV133").ToString());
                    status = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.Url.Trim()))
                {
                    tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV134").ToString());
                    status = false;
                }
                if (string.IsNullOrEmpty(Selected_bIConnection.UserName.Trim()))
                {
                    tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV135").ToString());
                    status = false;
                }
                // The impersonation and act-as user names are required only when their flags are
                // on. Otherwise a blank name passes.
                if (Selected_bIConnection.IsImpersonate && string.IsNullOrEmpty(Selected_bIConnection.ImpersonateUserName.Trim()))
                {
                    tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV198").ToString());
                    status = false;
                }

                if (Selected_bIConnection.IsActAs && string.IsNullOrEmpty(Selected_bIConnection.ActAsUserName.Trim()))
                {
                    tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV320").ToString());
                    status = false;
                }


            }
            else
            {
                // Without a connection, its field checks are skipped, and this single message
                // stands in for all of them.
                tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV209").ToString());
                status = false;
            }


            if (string.IsNullOrEmpty(TestPlan.Name.Trim()))
            {
                tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                status = false;
            }

            // At least one access group must be ticked. SetGroupsSelection ticks all of them for a
            // plan with no stored groups, so a new plan passes unless the user unticks every
            // group.
            if (GroupsCollection.Where(g => g.IsSelected).ToList().Count() == 0)
            {
                tp_message.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                status = false;
            }

            ///---Here message is assigned
            if (!status)
            {
                _message = tp_message.ToString();
            }
            return status;
        }
        #endregion
        #region LAYOUT
        PerfMenuItem _root;
        public PerfMenuItem Root
        {
            get
            {
                return _root;
            }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        PerfMenuItem _SelectedDCITEM;
        public PerfMenuItem SelectedDCITEM
        {
            get
            {
                return _SelectedDCITEM;
            }
            // Picking Root (Home) goes to Add Pages, and picking a child goes to the page it
            // names. Both branches validate first and, on a client, alert with _message. The early
            // returns skip the OnPropertyChanged at the end, even though the field has already
            // changed.
            set
            {
                _SelectedDCITEM = value;
                // Reads the new item's Header, so the value must not be null.
                if (_SelectedDCITEM.Header == Root.Header)
                {

                    // Without a current step or its parameters there is nowhere to put the
                    // navigation target, so nothing happens.
                    if (CurrentStep == null || CurrentStep.Parameters == null) return;
                    bool status = ValidateTpData();
                    if (!status)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {

                            // The alert is raised through the dispatcher because this setter can
                            // run off the UI thread, for example from an event handler.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Fatal, _message);
                            });
                        }
                        return;
                    }
                    try
                    {
                        // Reloads Settings from the stored parameter value. When the parameter is
                        // missing, ToString throws, the empty catch swallows it and the current
                        // Settings are kept.
                        Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                    }
                    catch
                    {

                    }
                    // Already on Add Pages means no navigation. Otherwise the plan, with its
                    // settings serialized, is stored in the parameters before CurrentStep is
                    // published, so the target step reads current data.
                    if (CurrentStep.Text.ToString().ToUpper() != "ADD PAGES")
                    {
                        CurrentStep.NavigateToName = "ADD PAGES";
                        TestPlan.Settings = Settings.ToString();
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings.ToString());
                        ///Here the navigation is raised which is used to open Add pages or Run page
                        EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                    }
                }
                else
                {
                    var selectdmenu = value;
                    try
                    {
                        if (CurrentStep == null || CurrentStep.Parameters == null) return;

                        bool status = ValidateTpData();
                        if (!status)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {

                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters()
                                    {
                                        Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                        Header = "Alert",
                                        Owner = System.Windows.Application.Current.MainWindow
                                    });
                                    Logger4Net.Write(LogLevel.Fatal, _message);
                                });
                            }
                            return;
                        }
                        // Home, Run and Run History each publish only when the current step is not
                        // already that page. Example: on Start, choosing Run sets NavigateToName
                        // "RUN", and CurrentStepChangeRequest turns that into the step whose Text
                        // is "Run".
                        if (selectdmenu.Header.ToString().ToUpper() == "HOME")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "ADD PAGES")
                            {
                                CurrentStep.NavigateToName = "ADD PAGES";
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        else if (selectdmenu.Header.ToString().ToUpper() == "RUN")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN")
                            {
                                CurrentStep.NavigateToName = "RUN";
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        else if (selectdmenu.Header.ToString().ToUpper() == "RUN HISTORY")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN HISTORY")
                            {
                                CurrentStep.NavigateToName = "RUN HISTORY";
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }

                        }

                        // Properties leads back to the Start step. As with Home above, the plan
                        // and serialized settings are put into the parameters before publishing.
                        // The Run branches do not refresh them.
                        if (selectdmenu.Header.ToString().ToUpper() == "PROPERTIES")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "START")
                            {
                                CurrentStep.NavigateToName = "START";
                                TestPlan.Settings = Settings.ToString();
                                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings.ToString());
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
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
        #endregion

        #region Methods
        /// <summary>
        /// Handles the PropertyChanged event of the HostViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        void HostViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only CurrentStep changes matter here. Names are compared ignoring case, and other
            // property changes pass through.
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }

        /// <summary>
        /// Called when [current step changed].
        /// </summary>
        private void OnCurrentStepChanged()
        {
            if (CurrentStep != null)
            {
                // Every step that becomes current gets this same collection, so values set on one
                // step stay visible after navigation.
                CurrentStep.Parameters = this.PerformanceTestingPrameters;
            }
            ShowStep();
        }

        /// <summary>
        /// Set by OnViewModelLoaded. Until then ShowStep does nothing, because the step views are
        /// not ready to be loaded.
        /// </summary>
        private bool _isViewLoaded;
        /// <summary>
        /// Remembers the last step readied, so repeated notifications for the same step do not
        /// reload its view. It is set before the IView check, so a control that is not an IView
        /// still counts as shown.
        /// </summary>
        private ProgressBarItem _shownStep;

        /// <summary>
        /// Readies the screen of the current step once the plan's view is loaded: a screen shown
        /// for the first time gets its view model and loads it, a screen shown again refreshes.
        /// </summary>
        private void ShowStep()
        {
            if (!_isViewLoaded || CurrentStep == null || CurrentStep == _shownStep)
                return;
            _shownStep = CurrentStep;
            IView view = CurrentStep.Control as IView;
            if (view == null)
                return;
            // A view without a DataSource has never been readied. InitializeViewSource must leave
            // DataSource set, because it is called on below.
            bool isNew = view.DataSource == null;
            if (isNew)
                view.InitializeViewSource();
            // The step, with its parameters, is handed to the view before the load or refresh
            // call, so that call runs with the current step already in place.
            view.SetCurrentStep(CurrentStep);
            if (isNew)
                view.DataSource.OnViewModelLoaded();
            else
                view.DataSource.RefreshModelLoaded();
        }

        /// <summary>
        /// Currents the step change request.
        /// </summary>
        /// <param name="item">The item.</param>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            // Every published step reaches every instance. Items of another test plan type, or
            // without parameters, are ignored, and the unique key check, ignoring case, keeps only
            // steps whose parameters carry this instance's key.
            if (item.TPType == TPType.Performance && item.Parameters != null)
            {

                var uniqeKey = PerformanceTestingPrameters.GetParameterStringValue(ConstantNames.UniqeKey);
                if (!uniqeKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                {
                    return;
                }
                // The published collection is adopted before CurrentStep changes, so
                // OnCurrentStepChanged attaches it to the new step.
                PerformanceTestingPrameters = item.Parameters;
                // Matched by Text, ignoring case. A NavigateToName that matches no step leaves
                // CurrentStep unchanged, though the parameters have already been replaced.
                var step = TestPlanSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                if (step != null)
                {
                    this.CurrentStep = step;
                }
            }
        }

        /// <summary>
        /// Disposes the view model.
        /// </summary>
        public void DisposeViewModel()
        {
            this.Dispose();
        }

        /// <summary>
        /// Called when [view model loaded].
        /// </summary>
        public void OnViewModelLoaded()
        {
            // The parameters are reattached before the flag is set and ShowStep runs, so the Start
            // step, set in the constructor, is readied with them. CurrentStep must not be null.
            this.CurrentStep.Parameters = this.PerformanceTestingPrameters;
            _isViewLoaded = true;
            ShowStep();
        }
        /// <summary>
        /// Called when view model loaded from refresh command.
        /// </summary>
        public void RefreshModelLoaded()
        {
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Deal with the nav
        /// </summary>
        private Selvivik.Common.Command.DelegateCommand<string> _startnavigationCommand;

        /// <summary>
        /// Returns the start navigation command.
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
        /// <summary>
        /// Set the Radwizard selected index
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
        int _RadWizard_SelectedPageIndex;
        ///----Navigation from Properties to AddPages and vice versa
        private void StartNavigationAction(string item)
        {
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
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                if (item != null)
                {
                    // Only "Next" and "Back" move the wizard. "Close" and any other value just
                    // fall through to the event below.
                    switch (item.ToString())
                    {
                        case "Next":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => { this.RadWizard_SelectedPageIndex = 1; });
                            }
                            break;
                        case "Back":
                            {
                                ApplicationDispatcher.Instance.Dispatch(() => { this.RadWizard_SelectedPageIndex = 0; });
                            }
                            break;
                        case "Close": break;
                    }
                }
                // Raised for every item, even null, so other listeners and
                // EventsHandler_OnStartMenuSelectionChanged react too. A null Tag makes that
                // handler throw and log.
                EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = TestPlan });

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the indicator after the navigation unless the call was refused as busy or
                // data is still loading.
                if (!busyRefused && !Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }

        }
        #endregion



        #region Performance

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
        /// <summary>
        /// Select the home page execute action
        /// </summary>
        /// <param name="obj"></param>
        private async void OpenHomeAction(object obj)
        {
            // Refuses while busy. Otherwise OnPerformanceTPSave (Name "Start") is raised before
            // the "Home" menu event, which leads EventsHandler_OnMenuSelectionChanged to set
            // SelectedDCITEM to Root and so go to Add Pages.
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                EventsHandler.RaiseOnPerformanceTPSave(this, new CommonEventArgs { Name = "Start", Data = TestPlan });
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
            }
        }
        #endregion


        #region Command Events

        #region   Run Performance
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
        /// <summary>
        /// Select the RunPerformance page execute action
        /// </summary>
        /// <param name="obj"></param>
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
        /// <summary>
        /// Navigates to Run only after a successful save. startedBusy makes sure the finally clears
        /// only an indicator this call set itself.
        /// </summary>
        private async void OpenRunAction(object obj)
        {
            bool startedBusy = false;
            try
            {
                if (CurrentStep == null || CurrentStep.Parameters == null) return;

                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }

                startedBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                // The busy event carries this plan, so EventsHandler_OnBusyCursorChanged disables
                // the menu only for this plan's tab.
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                // Validation and the duplicate-name check run inside SaveAction. Navigation to Run
                // goes ahead only when the save succeeded.
                bool status = await System.Threading.Tasks.Task.Run(() => SaveAction());
                if (!status)
                {
                    return;
                }
                // "Run" matches the Run step's Text. The plan with freshly serialized settings
                // goes into the parameters before CurrentStep is published.
                CurrentStep.NavigateToName = "Run";
                TestPlan.Settings = Settings.ToString();
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                // Clears the indicator on every path that set it, including a failed save or an
                // exception.
                if (startedBusy)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                }
            }

        }

        /// <summary>
        /// Select the Performance page execute action
        /// </summary>
        /// <param name="obj"></param>
        private void OpenRunHistoryAction(object obj)
        {
            bool startedBusy = false;
            try
            {
                if (CurrentStep == null || CurrentStep.Parameters == null) return;

                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }

                startedBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                CurrentStep.NavigateToName = "Run History";
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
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
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
                }
            }
        }

        /// <summary>
        /// Select the Properties page execute action
        /// </summary>
        private async void PropertiesAction()
        {
            // Client only, and refused while busy. It reloads Settings from the parameters (a
            // missing value throws and is logged), saves, and raises OnPropertiesOpenChanged with
            // Tag "Home" only when the save succeeded.
            try
            {
                if (GlobalSharedData.Instance.IsServer) return;

                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters()
                            {
                                Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() },
                                Header = "Alert",
                                Owner = System.Windows.Application.Current.MainWindow
                            });
                        });
                    }
                    return;
                }
                Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                bool status = await System.Threading.Tasks.Task.Run(() => SaveAction());

                if (status)
                {
                    CommonEventArgs e = new CommonEventArgs();
                    e.Tag = "Home";
                    e.Data = TestPlan;
                    EventsHandler.RaiseOnPropertiesOpenChanged(this, e);
                }

            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
            }
        }
        #endregion
        #region Properties - Save Command

        private DelegateCommand _propertiesCommand;
        public DelegateCommand PropertiesCommand
        {
            get
            {
                if (_propertiesCommand == null)
                {
                    _propertiesCommand = new DelegateCommand(PropertiesAction);
                }

                return _propertiesCommand;
            }
        }

        #endregion

        #region Close Command -Save
        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // SaveActionNormal discards SaveAction's result, so the user learns of a
                    // failure only through the alerts SaveAction itself shows.
                    _saveCommand = new DelegateCommand(SaveActionNormal);
                }

                return _saveCommand;
            }
        }

        #endregion


        private async void SaveActionNormal()
        {
            // The save runs on a thread pool thread, which is why SaveAction sends all its UI work
            // through the dispatcher.
            await System.Threading.Tasks.Task.Run(() => SaveAction());
        }

        #region Performance
        /// <summary>
        /// Get or Set PerformanceModel_Collection
        /// </summary>
        PerformanceModelCollection _PerformanceModel_Collection;
        public PerformanceModelCollection PerformanceModel_Collection
        {
            get
            {
                // Created on first read. SaveTestCases overwrites it from the step parameters, and
                // the as cast there can leave it null.
                if (_PerformanceModel_Collection == null)
                {
                    _PerformanceModel_Collection = new PerformanceModelCollection();
                }
                return _PerformanceModel_Collection;
            }
            set
            {
                _PerformanceModel_Collection = value;
                OnPropertyChanged(() => PerformanceModel_Collection);
            }
        }

        /// <summary>
        /// Saves the pages of the plan. Items with TestCaseId 0 are inserted, items with a positive
        /// Id are updated and marked clean, and items with a negative Id are skipped. The method
        /// has no await, so it runs to the end synchronously on the thread Task.Run gives it.
        /// </summary>
        private async System.Threading.Tasks.Task SaveTestCases()
        {
            BIModel bi_model = (BIModel)CurrentStep.Parameters.GetParameterValue(ConstantNames.SelectedBIUser);
            PerformanceModel_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.performanceModel_Collection) as PerformanceModelCollection;

            var maxDegreeOfParalleism = 0;
            // A missing, unparsable or zero SaveRecordsInParallel setting gives one worker.
            // Example: "4" allows up to four pages at once, and "-1" means no limit in
            // ParallelOptions.
            int.TryParse(Selvivik.Common.ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out maxDegreeOfParalleism);
            var parallelOptions = new System.Threading.Tasks.ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = maxDegreeOfParalleism == 0 ? 1 : maxDegreeOfParalleism;

            // Throws if the parameters held no PerformanceModelCollection, since the as cast then
            // gives null. The exception reaches SaveAction's catch, and the save reports false.
            System.Threading.Tasks.Parallel.ForEach(PerformanceModel_Collection, parallelOptions, runModel =>
            {
                if (runModel.TestCaseId == 0)
                {
                    DBHelper.SavePages(TestPlan, bi_model, runModel);
                }
                else if (runModel.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(TestPlan, bi_model, runModel);
                    runModel.IsDirty = false;
                }
            });
            // Parallel.ForEach returns only after every item has been processed, so the plan is
            // marked as having no unsaved data only after all pages were written.
            TestPlan.Has_UnsavedData = false;
        }
        private async System.Threading.Tasks.Task SaveTestPlanData()
        {
            // Cleared before anything else, so a save that throws part way leaves the step
            // unsaved. This happens even on the server, where the method then returns.
            CurrentStep.IsSaved = false;
            if (TestPlan == null || GlobalSharedData.Instance.IsServer)
            {
                return;
            }
            Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");
            // The plan object is replaced with the copy stored in the step parameters. The field
            // is assigned directly, so the user's group selections are kept.
            _testPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            // The base class's copy follows the field, matching what the TestPlan setter would do
            // without its group reload.
            base.TestPlan_Details = _testPlan;
            try
            {
                // Settings stored in the parameters win and are loaded into Settings. If there are
                // none, the current Settings object is stored instead. Load errors are logged, and
                // the save goes on with the current Settings.
                if (CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings) != null)
                {
                    Settings.LoadSettings(CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings).ToString());
                }
                else
                {
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            TestPlan.Settings = Settings.ToString();

            Logger4Net.Write(LogLevel.Debug, "Saving test plan Data.");
            Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
            TestPlanActionDetails tpActionDetails = new TestPlanActionDetails { TPAction = TestPlanAction.Save, TestPlan = TestPlan };
            // The parent plan with the same TestPlanId must exist in the tree, since its Children
            // are read next. A child with this Id marks an update, and its absence marks a new
            // plan.
            var parent_tp = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
            var existing_tp = parent_tp.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
            if (existing_tp == null)
            {
                tpActionDetails.TPAction = TestPlanAction.Add;
                // OnSave is raised, with Add or Update as the action, before the database call, so
                // listeners hear of the save even if the write then throws.
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { Data = tpActionDetails });
                TestPlanManager.SaveToDataBase(TestPlan);
            }
            else
            {
                tpActionDetails.TPAction = TestPlanAction.Update;
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs { Data = tpActionDetails });
                TestPlanManager.UpdateToDatabase(TestPlan);
            }
            // Reached only when nothing above threw. Callers can rely on IsSaved being true only
            // after a completed store.
            CurrentStep.IsSaved = true;
            Is_BusyModel.ChangeMessage("Saved test plan data..");
        }

        /// <summary>
        /// Save action
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveAction()
        {
            bool status = false;
            try
            {
                if (!GlobalSharedData.Instance.IsServer)
                {
                    status = ValidateTpData();
                    if (!status)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {

                            // Callers run this method through Task.Run, so the alert is sent to
                            // the UI thread.
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters()
                                {
                                    Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = _message.ToString() },
                                    Header = "Alert",
                                    Owner = System.Windows.Application.Current.MainWindow
                                });
                                Logger4Net.Write(LogLevel.Fatal, _message);
                            });
                        }
                        return status;
                    }
                    else
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            var parent_tp = TreeModelData.Instance.TestPlanCollection.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                            var existing_tp = parent_tp.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
                            // A new plan may not share its name with any sibling under the same
                            // parent. Names are compared trimmed and without case, so " load a "
                            // clashes with "Load A".
                            if (existing_tp == null)
                            {
                                var item = parent_tp.Children.Where(s => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                                if (item != null)
                                {
                                    status = false;
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString() },
                                            Header = "Alert",
                                            Owner = System.Windows.Application.Current.MainWindow
                                        });
                                    });

                                    return status;
                                }
                            }
                            else
                            {
                                // An existing plan may keep its own name. Only a sibling with
                                // another Id and the same trimmed, case-insensitive name blocks
                                // it. Example: editing Id 7 named "Load A" is blocked if Id 5 is
                                // also "Load A", and editing Id 5 itself is not.
                                var item = parent_tp.Children.Where(s => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                                if (item != null)
                                {
                                    status = false;
                                    ApplicationDispatcher.Instance.Dispatch(() =>
                                    {
                                        RadWindow.Alert(new DialogParameters()
                                        {
                                            Content = new TextBlock { MaxWidth = 350, TextWrapping = TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString() },
                                            Header = "Alert",
                                            Owner = System.Windows.Application.Current.MainWindow
                                        });
                                    });
                                    return status;
                                }
                            }
                            Logger4Net.Write(LogLevel.Debug, "Save selected pages on save action.");
                            Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                            var tp = TestPlan;
                            EventsHandler.RaiseOnBusyCursorChanged(tp, new CommonEventArgs { Data = TestPlan, IsBusy = true });
                            // The plan is saved first because SaveTestPlanData replaces TestPlan
                            // with the copy from the parameters, and SaveTestCases then passes
                            // that copy to every page write. An exception in either call passes
                            // through the await to the catch.
                            await System.Threading.Tasks.Task.Run(() => SaveTestPlanData());
                            await System.Threading.Tasks.Task.Run(() => SaveTestCases());
                        }
                        status = true;
                        return status;
                    }
                }
                return status;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                return status;
            }
            finally
            {
                // Runs on every path, including the validation and duplicate-name returns, so the
                // indicator and menu state end cleared whatever happened.
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs { Data = TestPlan, IsBusy = false });
            }
        }
        #endregion

        #endregion




        #endregion
    }
}

#endregion NameSpace - Selvivik.TestPlans.BIPerformance.ViewModel
