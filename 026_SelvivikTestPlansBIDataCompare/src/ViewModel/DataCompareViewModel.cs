/*
 * Drives a data-compare test plan's wizard screen. It holds the plan, its chosen BI and database
 * connections, access groups, run settings and the list of report test cases, and keeps them in
 * one ParametersCollection (DataComparePrameters) that is attached as the Parameters of whichever
 * ProgressBarItem is CurrentStep. Navigation works by setting NavigateToName on CurrentStep and
 * publishing it on the application event aggregator; CurrentStepChangeRequest receives such items,
 * keeps only those carrying this instance's unique key, adopts their parameters and selects the
 * step whose Text matches. Global EventsHandler events reach every instance, so each handler first
 * checks that the event's plan is this TestPlan and belongs to the selected tab. Saving validates
 * the name and groups, rejects a duplicate name in the plan's folder, then writes the plan and
 * afterwards its test cases while a busy indicator is shown.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;

using Selvivik.Lib;
using Selvivik.Data;
using Selvivik.Common;
using Selvivik.Entities;
using Selvivik.Common.Events;
using Selvivik.Common.Logging;
using Selvivik.Common.Command;
using Selvivik.Common.Behaviors;
using Selvivik.Common.Configuration;
using Selvivik.CommonControls.Model.DataCompare;
using Selvivik.TestPlans.BIDataCompare.Behaviors;
using Selvivik.TestPlans.BIDataCompare.Data;

using Telerik.Windows.Controls;
using DelegateCommand = Selvivik.Common.Command.DelegateCommand;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// Handlers for the static EventsHandler events fire on every live instance of this class; each
    /// handler acts only when the event's Data is a TestPlan with this instance's Id and the tab
    /// marked IsSelected in TreeModelData holds a plan with the same Name.
    /// </summary>
    public class DataCompareViewModel : SchedulerViewModelBase, IViewModel
    {
        #region Properties

        /// <summary>
        /// Backing store for the shared parameter bag. It is created empty on first read, stamped
        /// with a unique key in the constructor, attached to CurrentStep by OnCurrentStepChanged
        /// and OnViewModelLoaded, and replaced by the incoming bag in CurrentStepChangeRequest.
        /// Most setters below write into CurrentStep.Parameters, which is this same object once it
        /// has been attached.
        /// </summary>
        private ParametersCollection _DataComparePrameters;

        public ParametersCollection DataComparePrameters
        {
            get
            {
                if (_DataComparePrameters == null)
                {
                    _DataComparePrameters = new ParametersCollection();
                }
                return _DataComparePrameters;
            }
            set
            {
                _DataComparePrameters = value;
                OnPropertyChanged(() => DataComparePrameters);
            }
        }

        /// <summary>
        /// Returns the Children of the first BI root held by TreeModelData; when there are no roots
        /// a new empty collection is built on every read, so bindings never receive null.
        /// </summary>
        public BIModelCollection BICollection
        {
            get
            {
                if (TreeModelData.Instance.Collection.Count > 0)
                {
                    return TreeModelData.Instance.Collection.FirstOrDefault().Children;
                }
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Starts at 1 and is afterwards set only from page-control events, where e.Scrolled_item
        /// is unboxed to int.
        /// </summary>
        private int _Pageid = 1;

        public int PageId
        {
            get { return _Pageid; }
            set
            {
                _Pageid = value;
                OnPropertyChanged(() => PageId);
            }
        }

        /// <summary>
        /// Holds "DATA" until a page-control event supplies e.Format.
        /// </summary>
        private string _DefaultFormat = "DATA";

        public string DefaultFormat
        {
            get { return _DefaultFormat; }
            set
            {
                _DefaultFormat = value;
                OnPropertyChanged(() => DefaultFormat);
            }
        }

        /// <summary>
        /// Run starts enabled and Stop disabled; both are then overwritten together by each
        /// matching page-control event.
        /// </summary>
        private bool _isRunEnable = true;

        public bool IsRunEnable
        {
            get { return _isRunEnable; }
            set
            {
                _isRunEnable = value;
                OnPropertyChanged(() => IsRunEnable);
            }
        }

        private bool _isStopEnable ;
        public bool IsStopEnable
        {
            get { return _isStopEnable; }
            set
            {
                _isStopEnable = value;
                OnPropertyChanged(() => IsStopEnable);
            }
        }

        private DelegateCommand<object> _NavigationTestCaseCommand;
        public DelegateCommand<object> NavigationTestCaseCommand
        {
            get
            {
                if (_NavigationTestCaseCommand == null)
                    _NavigationTestCaseCommand = new DelegateCommand<object>(NavigateTestCaseAction);
                return _NavigationTestCaseCommand;
            }
        }

        /// <summary>
        /// Raises the navigate-to-test-case event with this plan as sender and Data and the command
        /// parameter's text as Tag; a null parameter makes obj.ToString() throw, which is logged,
        /// and nothing is raised.
        /// </summary>
        private void NavigateTestCaseAction(object obj)
        {
            try
            {
                EventsHandler.RaiseOnNavigateTCCommand(TestPlan, new CommonEventArgs { Data = this.TestPlan, Tag = obj.ToString() });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private bool _is_PageControl = true;

        /// <summary>
        /// Is_PageControl and Is_Mapping exclude each other only when one is set true: setting
        /// Is_Mapping true sets this false, and this setter then skips the other because the value
        /// is false, so there is no loop. Setting either one false leaves the other as it was, so
        /// both can be false. Each setter writes to CurrentStep.Parameters, so CurrentStep must
        /// already be set, which the constructor does before any binding can run.
        /// </summary>
        public bool Is_PageControl
        {
            get { return _is_PageControl; }
            set
            {
                _is_PageControl = value;
                if (value)
                {
                    Is_Mapping = false;
                }
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_PageControl, _is_PageControl);
                OnPropertyChanged(() => Is_PageControl);
            }
        }

        private bool _is_Mapping = false;

        public bool Is_Mapping
        {
            get { return _is_Mapping; }
            set
            {
                _is_Mapping = value;
                if (value)
                {
                    Is_PageControl = false;
                }
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_Mapping, _is_Mapping);
                OnPropertyChanged(() => Is_Mapping);
            }
        }

        private DBModelCollection _dBCollection;

        /// <summary>
        /// Loaded on first read by ReloadDbConnections using TestPlan.Compare_Type as it is at that
        /// moment; changing the compare type later does not refresh the list unless
        /// ReloadDbConnections is called again. The private setter raises the change notification.
        /// </summary>
        public DBModelCollection DBCollection
        {
            get
            {
                if (_dBCollection == null)
                {
                    ReloadDbConnections();
                }
                return _dBCollection;
            }
            private set
            {
                _dBCollection = value;
                OnPropertyChanged(() => DBCollection);
            }
        }

        /// <summary>
        /// Picks connections from the first database root in TreeModelData: models flagged
        /// IsETLModel for an ETL compare, and the unflagged ones for every other compare type. The
        /// list is built in a local and assigned once through the DBCollection setter, so bindings
        /// get a single notification carrying the finished list.
        /// </summary>
        public void ReloadDbConnections()
        {
            DBModelCollection temp = new DBModelCollection();
            if (TestPlan.Compare_Type == DataCompareTypes.ETL_COMPARE)
            {
                    List<DBModel> dBModels = TreeModelData.Instance.DB_Collection.FirstOrDefault().Children.Where(c => c.IsETLModel == true).ToList();
                    if (dBModels != null)
                    {
                            temp = new DBModelCollection(dBModels);
                    }
            }
            else
            {
                IEnumerable<DBModel> dbCollection = TreeModelData.Instance.DB_Collection.FirstOrDefault().Children.Where(c => c.IsETLModel == false);
                if (dbCollection != null)
                {
                        temp = new DBModelCollection(dbCollection);
                }
            }
            DBCollection = temp;
        }

        private TestPlan _testPlan = new TestPlan();

        /// <summary>
        /// Assigning a plan also hands it to the base class as TestPlan_Details, records it under
        /// ConstantNames.TestPlan in the parameter bag and rebuilds the group selection for it; no
        /// change notification is raised for TestPlan itself. SaveTestPlanData assigns this
        /// property from the parameter bag, so every save reruns SetGroupsSelection.
        /// </summary>
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                base.TestPlan_Details = _testPlan;
                DataComparePrameters.SetParameterValue(ConstantNames.TestPlan, _testPlan);
                SetGroupsSelection();
            }
        }

        private AccessGroupsModelCollection _groupsCollection ;
        /// <summary>
        /// Unlike most setters here, this one writes straight into DataComparePrameters rather than
        /// through CurrentStep; SaveAction reads the value back from CurrentStep.Parameters under
        /// the same key before validating.
        /// </summary>
        public AccessGroupsModelCollection GroupsCollection
        {
            get { return _groupsCollection; }
            set
            {
                _groupsCollection = value;
                DataComparePrameters.SetParameterValue(ConstantNames.GroupsCollection, _groupsCollection);
                OnPropertyChanged(() => GroupsCollection);
            }
        }

        private ICollectionView notify;
        /// <summary>
        /// Built once, on first read, from the notifications TreeModelData returns for the current
        /// TestPlan. An EMAIL_SUBSCRIPTION of exactly "Y" becomes Subscribed, and any other value,
        /// null included, becomes Unsubscribed. The items are wrapped in a QueryableCollectionView;
        /// later plan changes do not rebuild it, and the setter raises no change notification.
        /// </summary>
        public ICollectionView Notify
        {
            get
            {
                if (notify == null)
                {
                    ObservableCollection<NotifyModel> notifyModels = TreeModelData.Instance.GetNotificaitons(TestPlan);
                    ObservableCollection<Notification> items = new ObservableCollection<Notification>();
                    foreach (NotifyModel model in notifyModels)
                    {
                        if (model.EMAIL_SUBSCRIPTION == "Y")
                        {
                            items.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.Subscribed, model.ID, TestPlan));
                        }
                        else
                        {
                            items.Add(new Notification(model.NAME, model.EMAIL_ADDRESS, Notification.NotificationType.Unsubscribed, model.ID, TestPlan));
                        }
                    }
                    notify = new Telerik.Windows.Data.QueryableCollectionView((System.Collections.IEnumerable)items);
                }
                return notify;
            }
            set
            {
                notify = value;
            }
        }

        private DelegateCommand _saveNotifyCommand;
        public DelegateCommand SaveNotifyCommand
        {
            get
            {
                if (_saveNotifyCommand == null)
                    _saveNotifyCommand = new DelegateCommand(SaveNotify);
                return _saveNotifyCommand;
            }
        }

        /// <summary>
        /// Does nothing on the server. It saves the plan through SaveTestPlanData first and then
        /// raises the notify-save event with the Notify view in Tag, so handlers receive the edited
        /// subscription list together with the saved plan. Being async void, it catches its own
        /// exceptions and logs them both in full and as the bare message.
        /// </summary>
        public async void SaveNotify()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return;
                await SaveTestPlanData();
                CommonEventArgs e = new CommonEventArgs();
                e.Tag = Notify;
                e.Plan = TestPlan;
                EventsHandler.RaiseOnNotifySave(this, e);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
                Logger4Net.Write(LogLevel.Error, ex.Message.ToString());
            }
        }

        /// <summary>
        /// Rebuilds GroupsCollection from the login's access groups and ticks the ones this plan
        /// uses. On the server it only sets culture and returns, leaving GroupsCollection
        /// unchanged. A plan with Id 0, or one with no stored groups, gets every group ticked;
        /// otherwise a group is ticked only if its GroupId is among the stored ones. Example: login
        /// groups 1, 2 and 3 with stored groups {2} leaves only group 2 ticked.
        /// </summary>
        private void SetGroupsSelection()
        {
            ConfigurationHelper.SetCultureSettings();
            if(GlobalSharedData.Instance.IsServer)
                return;
            GroupsCollection = new AccessGroupsModelCollection(TreeModelData.Instance.LoginCredentials.AccessGroups.ToList());
            AccessGroupsModelCollection tpGroupCollection = new AccessGroupsModelCollection();
            if (TestPlan != null && TestPlan.Id != 0)
            {
                // The group lookup runs with the repository currently selected in TreeModelData
                // placed on the plan's BIModel, which is created first if it is missing so that
                // the assignment has a target.
                if (TestPlan.BIModel == null)
                {
                    TestPlan.BIModel = new BIModel();
                }
                TestPlan.BIModel.Repository = TreeModelData.Instance.SelectedRepository;
                tpGroupCollection = DBManager.GetTestPlanGroups(TestPlan);
            }
            if (tpGroupCollection.Count == 0 && GroupsCollection != null)
            {
                foreach (AccessGroupsModel g in GroupsCollection)
                {
                    g.IsSelected = true;
                }
            }
            else if (GroupsCollection != null)
            {
                foreach (AccessGroupsModel model in this.GroupsCollection)
                {
                    AccessGroupsModel m = tpGroupCollection.Where(g => g.GroupId == model.GroupId).FirstOrDefault();
                    if (m != null)
                        model.IsSelected = true ;
                    else
                        model.IsSelected = false;
                }
            }
            // Raised again because the IsSelected flags were changed inside the existing
            // collection after its setter had already notified.
            OnPropertyChanged(() => GroupsCollection);
        }

        private BIModel _selected_bIConnection_one = new BIModel();

        /// <summary>
        /// Mirrors the choice into TestPlan.BIModel, even when it is null. A non-null choice is
        /// also logged, stored in the parameter bag and marks the step unsaved. UserCollection_One
        /// is re-notified last because it is derived from this connection's Mapping.
        /// </summary>
        public BIModel Selected_bIConnection_one
        {
            get { return _selected_bIConnection_one; }
            set
            {
                _selected_bIConnection_one = value;
                OnPropertyChanged(() => Selected_bIConnection_one);
                TestPlan.BIModel = value;
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Trace, value.Name + " selected.");
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIConnection_One, _selected_bIConnection_one);
                    CurrentStep.IsSaved = false;
                }
                OnPropertyChanged(() => UserCollection_One);
            }
        }

        /// <summary>
        /// Derived on every read from the first connection's Mapping; with no connection or no
        /// Mapping it returns a new empty collection.
        /// </summary>
        public BIModelCollection UserCollection_One
        {
            get
            {
                if (Selected_bIConnection_one != null && Selected_bIConnection_one.Mapping != null)
                    return TreeModelData.Instance.GetUserCollection(Selected_bIConnection_one.Mapping);
                return new BIModelCollection();
            }
        }

        private BIModel _selected_bIConnection_Two = new BIModel();
        /// <summary>
        /// Same pattern as the first connection, but mirrored into TestPlan.BIModelTwo and feeding
        /// UserCollection_Two.
        /// </summary>
        public BIModel Selected_bIConnection_Two
        {
            get { return _selected_bIConnection_Two; }
            set
            {
                _selected_bIConnection_Two = value;
                OnPropertyChanged(() => Selected_bIConnection_Two);
                TestPlan.BIModelTwo = value;
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Trace, value.Name + " selected.");
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedBIConnection_Two, _selected_bIConnection_Two);
                    CurrentStep.IsSaved = false;
                }
                OnPropertyChanged(() => UserCollection_Two);
            }
        }

        private DBModel _selected_dbConnection = new DBModel();
        /// <summary>
        /// Mirrors the database choice into TestPlan.DBModel and the parameter bag; unlike the BI
        /// connection setters, it does not mark the step unsaved.
        /// </summary>
        public DBModel Selected_DBConnection
        {
            get { return _selected_dbConnection; }
            set
            {
                _selected_dbConnection = value;
                OnPropertyChanged(() => Selected_DBConnection);
                TestPlan.DBModel = value;
                if (value != null)
                {
                    Logger4Net.Write(LogLevel.Trace, value.Name + " selected.");
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.SelectedDBConnection, _selected_dbConnection);
                }
            }
        }

        public BIModelCollection UserCollection_Two
        {
            get
            {
                if (Selected_bIConnection_Two != null && Selected_bIConnection_Two.Mapping != null)
                    return TreeModelData.Instance.GetUserCollection(Selected_bIConnection_Two.Mapping);
                return new BIModelCollection();
            }
        }

        /// <summary>
        /// Text of the most recent failed validation. ValidateTPData sets it only on failure, so
        /// after a later success it still holds the old text; the alerts read it only right after a
        /// failure.
        /// </summary>
        private string _message = string.Empty;
        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        /// <summary>
        /// Built on first read: four wizard steps with Ids 1 to 4, Tab_id 0 to 3 and Progress 25,
        /// 50, 75 and 100. Steps are matched by Tag in CurrentStep and TabSelectionAction, and by
        /// Text in CurrentStepChangeRequest, so those strings must stay in step with the
        /// NavigateToName values and menu headers used elsewhere.
        /// </summary>
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>();
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.DataCompare, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Reports", Progress = 50, TPType = TPType.DataCompare, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 3, Tab_id = 2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.DataCompare, Is_MainControl = true });
                    _testPlanSteps.Add(new ProgressBarItem() { Id = 4, Tab_id = 3, IsEnabled = true, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.DataCompare, Is_MainControl = true });
                    // ColumnCount goes from its default of 2 to 4 here.
                    ColumnCount = _testPlanSteps.Count;
                    // The breadcrumb list is filled only here, with the first three steps and a
                    // trailing arrow in each Text; it has no Run History entry. Reading
                    // TestPlanSteps first, as the constructor does, is what populates it.
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start       >  ", Progress = 25, TPType = TPType.DataCompare, Is_MainControl = true });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Reports       >  ", Progress = 50, TPType = TPType.DataCompare, Is_MainControl = true });
                    TestPlanSteps_Tab.Add(new ProgressBarItem() { Id = 3, Tab_id = 2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.DataCompare, Is_MainControl = true });
                }
                return _testPlanSteps;
            }
        }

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
                // Only a different collection instance replaces the list and raises the
                // notification.
                if (_testPlanSteps_Tab != value)
                {
                    _testPlanSteps_Tab = value;
                    OnPropertyChanged(() => TestPlanSteps_Tab);
                }
            }
        }

        private DelegateCommand<object> _EditTestPlanCommand;

        public DelegateCommand<object> EditTestPlanCommand
        {
            get
            {
                if (_EditTestPlanCommand == null)
                    _EditTestPlanCommand = new DelegateCommand<object>(EditTestPlanAction);
                return _EditTestPlanCommand;
            }
        }

        private DelegateCommand _saveCommand;
        public DelegateCommand SaveCommand
        {
            get
            {
                // Save runs SaveAction on a worker thread through SaveActionNormal; its bool
                // result is not used.
                if (_saveCommand == null)
                    _saveCommand = new DelegateCommand(SaveActionNormal);
                return _saveCommand;
            }
        }

        private DelegateCommand _addTestCaseCommand, _removeTestCaseCommand, _importTestCaseCommand, _exportTestCaseCommand;

        /// <summary>
        /// The toolbar's test-case commands: Add Reports answers them for this plan (add a test
        /// case, remove the selected ones, import report URLs from a text file, export them).
        /// </summary>
        public DelegateCommand AddTestCaseCommand
        {
            // Each command is created on first read with ?? and then reused; each one raises its
            // event with TestPlan as both sender and Plan and does no work of its own.
            get { return _addTestCaseCommand ?? (_addTestCaseCommand = new DelegateCommand(() => EventsHandler.RaiseOnAddTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }))); }
        }

        public DelegateCommand RemoveTestCaseCommand
        {
            get { return _removeTestCaseCommand ?? (_removeTestCaseCommand = new DelegateCommand(() => EventsHandler.RaiseOnRemoveTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }))); }
        }

        public DelegateCommand ImportTestCaseCommand
        {
            get { return _importTestCaseCommand ?? (_importTestCaseCommand = new DelegateCommand(() => EventsHandler.RaiseOnImportTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }))); }
        }

        public DelegateCommand ExportTestCaseCommand
        {
            get { return _exportTestCaseCommand ?? (_exportTestCaseCommand = new DelegateCommand(() => EventsHandler.RaiseOnExportTestCase(TestPlan, new CommonEventArgs { Plan = TestPlan }))); }
        }

        /// <summary>
        /// async void wrapper that awaits SaveAction on the thread pool; SaveAction catches its own
        /// exceptions, and the returned flag is discarded.
        /// </summary>
        private async void SaveActionNormal()
        {
            await Task.Run(SaveAction);
        }

        private DataCompareSettings _settings;
        public DataCompareSettings Settings
        {
            // Created on first read. For a new plan whose BIModel's BI_Type is one of the two
            // BISoftware types tested here, ParallelReports is forced to 1, so that read needs
            // TestPlan.BIModel and its BI_Type to be set. SaveTestPlanData applies the same rule
            // after saving.
            get
            {
                if (_settings == null)
                {
                    _settings = new DataCompareSettings();
                    if (TestPlan.IsNew)
                    {
                        if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.QLIK)
                        {
                            _settings.ParallelReports = 1;
                        }
                    }
                }
                return _settings;
            }
            // Assigning settings also stores them in CurrentStep.Parameters under
            // ConstantNames.Settings, the key SaveAction reads before writing TestPlan.Settings.
            set
            {
                _settings = value;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, value);
                OnPropertyChanged(() => Settings);
            }
        }

        private DataCompareModelCollection _DataCompareModel_Collection;
        /// <summary>
        /// Created empty on first read. SaveTestCases assigns it from the parameter bag with as, so
        /// a null or differently typed value makes the next read create a new empty collection
        /// instead of returning null.
        /// </summary>
        public DataCompareModelCollection DataCompareModel_Collection
        {
            get
            {
                if (_DataCompareModel_Collection == null)
                {
                    _DataCompareModel_Collection = new DataCompareModelCollection();
                }
                return _DataCompareModel_Collection;
            }
            set
            {
                _DataCompareModel_Collection = value;
                OnPropertyChanged(() => DataCompareModel_Collection);
            }
        }

        private DelegateCommand<object> _OpenHomeActionCommand;
        public DelegateCommand<object> OpenHomeActionCommand
        {
            get
            {
                if (_OpenHomeActionCommand == null)
                    _OpenHomeActionCommand = new DelegateCommand<object>(OpenHomeAction);
                return _OpenHomeActionCommand;
            }
        }

        private DelegateCommand<string> _startnavigationCommand;
        public DelegateCommand<string> StartNavigationCommand
        {
            get
            {
                if (_startnavigationCommand == null)
                    _startnavigationCommand = new DelegateCommand<string>(StartNavigationAction);
                return _startnavigationCommand;
            }
        }

        /// <summary>
        /// Page index of the wizard: Next sets 1 and Back sets 0, always through the application
        /// dispatcher.
        /// </summary>
        private int _RadWizard_SelectedPageIndex;
        public int RadWizard_SelectedPageIndex
        {
            get { return _RadWizard_SelectedPageIndex; }
            set
            {
                _RadWizard_SelectedPageIndex = value;
                OnPropertyChanged(() => RadWizard_SelectedPageIndex);
            }
        }

        private DelegateCommand<object> _OpenRunHistoryCommand;
        public DelegateCommand<object> OpenRunHistoryCommand
        {
            get
            {
                if (_OpenRunHistoryCommand == null)
                    _OpenRunHistoryCommand = new DelegateCommand<object>(OpenRunHistoryAction);
                return _OpenRunHistoryCommand;
            }
        }

        private DelegateCommand<object> _OpenRunCommand;
        public DelegateCommand<object> OpenRunCommand
        {
            get
            {
                if (_OpenRunCommand == null)
                    _OpenRunCommand = new DelegateCommand<object>(OpenRunAction);
                return _OpenRunCommand;
            }
        }

        private DelegateCommand _PropertiesCommand;
        public DelegateCommand PropertiesCommand
        {
            get
            {
                if (_PropertiesCommand == null)
                    _PropertiesCommand = new DelegateCommand(PropertiesAction);
                return _PropertiesCommand;
            }
        }

        private ProgressBarItem _currentStep;
        /// <summary>
        /// Clears IsSelected on every step in both lists and selects the entry whose Tag equals the
        /// new step's Tag. Any exception is swallowed. For the Run History step, the main list is
        /// updated, but the breadcrumb list has no such Tag, so FirstOrDefault returns null and the
        /// assignment throws after the breadcrumb entries were cleared, leaving none selected. The
        /// notification that follows makes HostViewModel_PropertyChanged attach the shared
        /// parameter bag to the new step.
        /// </summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                this._currentStep = value;
                try
                {
                    TestPlanSteps.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                    TestPlanSteps_Tab.ToList().ForEach(c => { c.IsSelected = false; });
                    TestPlanSteps_Tab.Where(r => r.Tag == value.Tag).FirstOrDefault().IsSelected = true;
                }
                catch
                {
                }
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>
        /// Default of 2 until TestPlanSteps is first built, which sets it to the step count.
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

        private DelegateCommand<object> _TabSelectionCommand;
        public DelegateCommand<object> TabSelectionCommand
        {
            get
            {
                if (_TabSelectionCommand == null)
                    _TabSelectionCommand = new DelegateCommand<object>(TabSelectionAction);
                return _TabSelectionCommand;
            }
        }

        /// <summary>
        /// Set true around a breadcrumb selection and written to the parameter bag at both edges,
        /// so code reading the bag while SelectedDCITEM handles the selection can tell that it came
        /// from the breadcrumb.
        /// </summary>
        private bool _is_BreadCrumClick = false;
        public bool Is_BreadCrumClick
        {
            get { return _is_BreadCrumClick; }
            set
            {
                _is_BreadCrumClick = value;
                OnPropertyChanged(() => Is_BreadCrumClick);
            }
        }

        /// <summary>
        /// Handles a breadcrumb click; obj must be a ProgressBarItem. Its Tag selects the step in
        /// TestPlanSteps and then maps to a menu item: "Home" or "Reports", in any case, selects
        /// Root, and any other tag selects the Root child with the same Header. Example: the "Run"
        /// breadcrumb selects the Run child, whose SelectedDCITEM branch publishes NavigateToName
        /// "RUN".
        /// </summary>
        private void TabSelectionAction(object obj)
        {
            Is_BreadCrumClick = true;
            CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, Is_BreadCrumClick);
            string selectedmenu = ((ProgressBarItem)obj).Tag.ToString();
            TestPlanSteps.ToList().ForEach(c => { c.IsSelected = false; });
            TestPlanSteps.Where(r => r.Tag == selectedmenu).FirstOrDefault().IsSelected = true;

            if (Root != null)
            {
                if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                {
                    SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                }
                else
                {
                    SelectedDCITEM = Root;
                }
            }
            // Reset only after the SelectedDCITEM assignment returns, so the flag is true in the
            // bag while that setter runs.
            Is_BreadCrumClick = false;
            CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, Is_BreadCrumClick);
        }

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
        /// Keeps Menu_Enabled the inverse of the busy state for this plan's tab: it is first set
        /// true, then set false when e.IsBusy converts to true. SaveAction and the navigation
        /// actions raise this event with this plan as Data, so they disable this view's menu while
        /// they run and enable it again when they finish.
        /// </summary>
        private void EventsHandler_OnBusyCursorChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan p = (TestPlan)e.Data;
                TabModel tpSelected = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault() ;
                if (p.Id == TestPlan.Id && tpSelected!=null && tpSelected.TestPlan.Name == TestPlan.Name)
                {
                    Menu_Enabled = true;
                    if(Convert.ToBoolean(e.IsBusy))
                    {
                        Menu_Enabled = false;
                    }
                }
            }
        }

        private DataCompareModel _DataCompare_Model;
        /// <summary>
        /// Created empty on first read. It is replaced by page-control events, and read back from
        /// the parameter bag after a successful Properties save and in RefreshModelLoaded.
        /// </summary>
        public DataCompareModel DataCompare_Model
        {
            get
            {
                if (_DataCompare_Model == null)
                {
                    _DataCompare_Model = new DataCompareModel();
                }
                return _DataCompare_Model;
            }
            set
            {
                _DataCompare_Model = value;
                OnPropertyChanged(() => DataCompare_Model);
            }
        }

        #endregion Properties

        /// <summary>
        /// The order matters. Reading TestPlanSteps builds both step lists, and the unique key is
        /// stamped before anything can compare it. OnCurrentStepChanged is called by hand because
        /// the PropertyChanged hook that normally attaches the bag to CurrentStep is only added
        /// afterwards.
        /// </summary>
        [ImportingConstructor]
        public DataCompareViewModel()
        {
            CurrentStep = TestPlanSteps.FirstOrDefault();
            // A new GUID with its hyphens removed, 32 hex characters, identifies this instance's
            // parameter bag; CurrentStepChangeRequest ignores published steps whose bag carries a
            // different key, so open plans do not steer each other.
            DataComparePrameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-",string.Empty));
            OnCurrentStepChanged();
            PropertyChanged += HostViewModel_PropertyChanged;
            // Every ProgressBarItem published on the shared aggregator reaches
            // CurrentStepChangeRequest, including the ones this instance publishes itself.
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnBusyCursorChanged += EventsHandler_OnBusyCursorChanged;
            EventsHandler.OnStartMenuSelectionChanged += EventsHandler_OnStartMenuSelectionChanged;
            EventsHandler.OnPageControlChanged += EventsHandler_RaiseOnPageControlChanged;

            // The root's Header "Home" is what the SelectedDCITEM setter compares against to
            // choose its root branch. The child headers Run, Run History and Properties are the
            // names that menu events and breadcrumb tags are matched to.
            Root = new DCMenuItem() { Header = "Home", Children = new ObservableCollection<DCMenuItem>() };
            DCMenuItem dd1 = new DCMenuItem() { Header = "Run" };
            DCMenuItem dd2 = new DCMenuItem() { Header = "Run History" };
            DCMenuItem dd3 = new DCMenuItem() { Header = "Properties" };
            Root.Children.Clear();
            Root.Children = new ObservableCollection<DCMenuItem>() { dd1, dd2,dd3 };
        }

        /// <summary>
        /// Copies page state from the event into this view. The assignments run in order, so when
        /// the event sets both page_control and mapping_control true, Is_Mapping is set second and
        /// clears Is_PageControl, leaving mapping on. The (int) unboxing needs Scrolled_item to
        /// hold an int; any exception is logged and leaves the assignments already made in place.
        /// </summary>
        private void EventsHandler_RaiseOnPageControlChanged(object sender, CommonEventArgs e)
        {
            try
            {
                if (e.Data != null && e.Data is TestPlan)
                {
                    TestPlan p = (TestPlan)e.Data;
                    TabModel tpSelected = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                    if (p.Id == TestPlan.Id && tpSelected != null && tpSelected.TestPlan.Name == TestPlan.Name)
                    {
                        ConfigurationHelper.SetCultureSettings();
                        Is_PageControl = e.page_control;
                        Is_Mapping = e.mapping_control;
                        PageId =(int)e.Scrolled_item;
                        DefaultFormat = e.Format;
                        IsRunEnable =e.IsRunEnable;
                        IsStopEnable = e.IsStopEnable;
                        DataCompare_Model = (DataCompareModel)e.Plan;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Applies Next (page 1) or Back (page 0) through the dispatcher for this plan's tab; other
        /// tags change nothing. The finally block runs for every instance that receives the event,
        /// matching or not, and clears the busy indicator unless data is still loading.
        /// StartNavigationAction sets the same index before raising this event, so the raising
        /// instance sets it twice.
        /// </summary>
        private void EventsHandler_OnStartMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            try
            {
                ConfigurationHelper.SetCultureSettings();

                string selectedmenu = e.Tag.ToString();

                if (e.Data != null && e.Data is TestPlan)
                {
                    TestPlan p = (TestPlan)e.Data;
                    TabModel tpSelected = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                    if (p.Id == TestPlan.Id && tpSelected != null && tpSelected.TestPlan.Name == TestPlan.Name)
                    {
                        if (selectedmenu != null)
                        {
                            if(selectedmenu.ToString()=="Next")
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWizard_SelectedPageIndex = 1;
                                });
                            }
                            else if (selectedmenu.ToString() == "Back")
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWizard_SelectedPageIndex = 0;
                                });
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
                if (!Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        /// <summary>
        /// When a close event for this plan's tab arrives with Close set, this instance stops
        /// listening for menu-selection events.
        /// </summary>
        private void EventsHandler_OnTPClosed(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan p = (TestPlan)e.Data;
                TabModel tpSelected = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (p.Id == TestPlan.Id && tpSelected != null && tpSelected.TestPlan.Name == TestPlan.Name)
                {
                    if (e.Close)
                    {
                        EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Handles a menu selection from outside the view. Validation must pass first; a failure
        /// returns without an alert, though _message is updated. The tag is then mapped exactly as
        /// TabSelectionAction maps it, but without setting Is_BreadCrumClick. OpenHomeAction's
        /// "Home" tag lands here and selects Root.
        /// </summary>
        private async void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            if (e.Data != null && e.Data is TestPlan)
            {
                TestPlan p = (TestPlan)e.Data;
                TabModel tpSelected = TreeModelData.Instance.TabsData.Where(r => r.IsSelected == true).FirstOrDefault();
                if (p.Id == TestPlan.Id && tpSelected != null && tpSelected.TestPlan.Name == TestPlan.Name)
                {
                    bool output = ValidateTPData();
                    if (!output)
                        return;

                    string selectedmenu = e.Tag.ToString();

                    if (Root != null)
                    {
                        if (selectedmenu.ToString().ToUpper() != "HOME" && selectedmenu.ToString().ToUpper() != "REPORTS")
                        {
                            SelectedDCITEM = Root.Children.Where(r => r.Header.ToUpper() == selectedmenu.ToUpper()).FirstOrDefault();
                        }
                        else
                        {
                            SelectedDCITEM = Root;
                        }
                    }
                }
            }
        }

        private void HostViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Matches the property name case-insensitively, so each time CurrentStep is replaced,
            // its Parameters is pointed at the shared bag.
            if (e.PropertyName.Equals("CurrentStep", StringComparison.InvariantCultureIgnoreCase))
            {
                OnCurrentStepChanged();
            }
        }

        /// <summary>
        /// Assigning DataComparePrameters to the step means every later CurrentStep.Parameters
        /// write lands in the shared bag; a null CurrentStep is skipped.
        /// </summary>
        private void OnCurrentStepChanged()
        {
            if (CurrentStep != null)
            {
                CurrentStep.Parameters = DataComparePrameters;
            }
        }

        /// <summary>
        /// Receives every published step. It acts only for DataCompare steps with parameters whose
        /// unique key equals this instance's, compared case-insensitively. It adopts the incoming
        /// bag before selecting the step, so the CurrentStep change reattaches that bag. The step
        /// is found by Text equal to NavigateToName, ignoring case: "RUN HISTORY" selects Run
        /// History (Id 4), and "START" selects Start. With no match, the bag is still adopted and
        /// the step stays.
        /// </summary>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            if (item.TPType == TPType.DataCompare)
            {
                if (item.Parameters != null)
                {
                    string uniqueKey = DataComparePrameters.GetParameterStringValue(ConstantNames.UniqeKey);
                    if (!uniqueKey.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                        return;
                    DataComparePrameters = item.Parameters;
                    ProgressBarItem s_item = TestPlanSteps.Where(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (s_item != null)
                    {
                        CurrentStep = s_item;
                    }
                }
            }
        }

        /// <summary>
        /// Only delegates to the base class's Dispose.
        /// </summary>
        public void DisposeViewModel()
        {
            base.Dispose();
        }

        /// <summary>
        /// Reattaches the shared bag to the current step once the view has loaded.
        /// </summary>
        public void OnViewModelLoaded()
        {
            this.CurrentStep.Parameters = DataComparePrameters;
        }

        private DCMenuItem _root;
        public DCMenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        private DCMenuItem _SelectedDCITEM;
        /// <summary>
        /// Turns a menu choice into navigation. A header equal to Root's goes to Add Reports; Run,
        /// Run History and Properties go to their steps, Properties under the name "START". Each
        /// path needs CurrentStep and its Parameters and must pass ValidateTPData first. On
        /// failure, a client shows _message in an alert and the setter returns without its
        /// notification, though the field already holds the new item. A step is published only when
        /// the current step's Text differs in upper case, so choosing the step already shown does
        /// nothing.
        /// </summary>
        public DCMenuItem SelectedDCITEM
        {
            get { return _SelectedDCITEM; }
            set
            {
                _SelectedDCITEM = value;
                // Root's Header is "Home", so a menu event tagged "Home" or "Reports" lands in
                // this branch.
                if (_SelectedDCITEM.Header == Root.Header)
                {
                    if (CurrentStep == null || CurrentStep.Parameters == null)
                        return;
                    CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, Is_BreadCrumClick);
                    bool output = ValidateTPData();
                    if (!output)
                    {
                        if (!GlobalSharedData.Instance.IsServer)
                        {
                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = _message.ToString() },
                                    Header = "Alert", Owner = Application.Current.MainWindow });
                                Logger4Net.Write(LogLevel.Warn, _message);
                            });
                        }
                        return;
                    }
                    if (CurrentStep.Text.ToString().ToUpper() != "ADD REPORTS")
                    {
                        CurrentStep.NavigateToName = "ADD REPORTS";
                        EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                    }
                }
                else
                {
                    DCMenuItem SelectedItem = value;
                    try
                    {
                        if (CurrentStep == null || CurrentStep.Parameters == null)
                            return;
                        CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, Is_BreadCrumClick);
                        bool output = ValidateTPData();
                        if(!output)
                        {
                            if (!GlobalSharedData.Instance.IsServer)
                            {
                                ApplicationDispatcher.Instance.Dispatch(() =>
                                {
                                    RadWindow.Alert(new DialogParameters
                                    { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = _message.ToString() },
                                    Header = "Alert", Owner = Application.Current.MainWindow });
                                    Logger4Net.Write(LogLevel.Warn, _message);
                                });
                            }
                            return;
                        }
                        if (SelectedItem.Header.ToString().ToUpper()=="HOME")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "ADD REPORTS")
                            {
                                CurrentStep.NavigateToName = "ADD REPORTS";
                                // The Home and Properties paths force Is_BreadCrumClick true in
                                // the bag before publishing, whatever the field holds; Run and Run
                                // History keep the value written above.
                                CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, true);
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        else if (SelectedItem.Header.ToString().ToUpper() == "RUN")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN")
                            {
                                CurrentStep.NavigateToName = "RUN";
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        else if (SelectedItem.Header.ToString().ToUpper() == "RUN HISTORY")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "RUN HISTORY")
                            {
                                CurrentStep.NavigateToName = "RUN HISTORY";
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        if (SelectedItem.Header.ToString().ToUpper()=="PROPERTIES")
                        {
                            if (CurrentStep.Text.ToString().ToUpper() != "START")
                            {
                                CurrentStep.NavigateToName = "START";
                                CurrentStep.Parameters.SetParameterValue(ConstantNames.Is_BreadCrumClick, true);
                                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
                            }
                        }
                        // After any child choice that passes validation, page control is switched
                        // on, which also switches mapping off through the Is_PageControl setter.
                        Is_PageControl = true;
                    }
                    catch (Exception ex)
                    {
                        Logger4Net.WriteException(ex);
                    }
                }
                OnPropertyChanged(() => SelectedDCITEM);
            }
        }

        /// <summary>
        /// Checks two rules and collects a catalogue message line for each one that fails: the
        /// trimmed plan name must not be empty, and at least one access group must be selected.
        /// When both fail, the text has two lines. Only a failure overwrites _message.
        /// </summary>
        private bool ValidateTPData()
        {
            bool retValue = true;
            StringBuilder stringBuilder = new StringBuilder("");
            if (string.IsNullOrEmpty(this.TestPlan.Name.Trim()))
            {
                stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV197").ToString());
                retValue = false;
            }
            int groupscount = GroupsCollection.Where(g => g.IsSelected).ToList().Count();
            if (groupscount == 0)
            {
                stringBuilder.AppendLine(GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV137").ToString());
                retValue = false;
            }
            if (!retValue)
            {
                _message = stringBuilder.ToString();
            }
            return retValue;
        }

        #region Save
        /// <summary>
        /// On the server it returns false at once. Otherwise it reloads GroupsCollection from the
        /// bag, validates, and rejects a duplicate name. It then shows the busy indicator, copies
        /// the settings text into TestPlan.Settings, and saves the plan and then its test cases,
        /// one after the other, on worker threads; it returns true only when both finish. The early
        /// returns sit inside the try, so the finally block clears the busy indicator and raises
        /// the not-busy event on every path, including failed validation.
        /// </summary>
        public async Task<bool> SaveAction()
        {
            bool isSaved = false;
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return isSaved;
                // Takes the groups as edited in the bag; the GroupsCollection setter writes them
                // back under the same key.
                GroupsCollection = CurrentStep.Parameters.GetParameterValue(ConstantNames.GroupsCollection) as AccessGroupsModelCollection;
                isSaved = ValidateTPData();
                if (!isSaved)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = _message.ToString() },
                                Header = "Alert", Owner = Application.Current.MainWindow });
                            Logger4Net.Write(LogLevel.Warn, _message);
                        });
                    }
                    return isSaved;
                }
                if (!GlobalSharedData.Instance.IsServer)
                {
                    TestPlan_Collection testPlanDWH = TreeModelData.Instance.TestPlanCollection;
                    // Duplicate names are checked within the folder whose TestPlanId matches,
                    // ignoring case and surrounding spaces. A plan not yet in the folder clashes
                    // with any sibling of the same name; a plan already there clashes only with a
                    // sibling that has another Id. Example: a sibling named "Sales " blocks a new
                    // plan named "sales".
                    TestPlan tpFolder = testPlanDWH.Where(p => p.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
                    TestPlan_Collection children = tpFolder.Children;
                    TestPlan tp = children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
                    if (tp == null)
                    {
                        TestPlan_Collection children1 = tpFolder.Children;
                        TestPlan tpNew = children1.Where(s => s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (tpNew != null)
                        {
                            isSaved = false;

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, 
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString() }, 
                                    Header = "Alert", Owner = Application.Current.MainWindow });
                            });
                            return isSaved;
                        }
                    }
                    else
                    {
                        TestPlan_Collection collection = tpFolder.Children;
                        TestPlan tp1 = collection.Where(s => s.Id != TestPlan.Id && s.Name.ToUpper().Trim() == TestPlan.Name.ToUpper().Trim()).FirstOrDefault();
                        if (tp1 != null)
                        {
                            isSaved = false;

                            ApplicationDispatcher.Instance.Dispatch(() =>
                            {
                                RadWindow.Alert(new DialogParameters
                                { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, 
                                    Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV375").ToString() }, 
                                    Header = "Alert", Owner = Application.Current.MainWindow });
                            });
                            return isSaved;
                        }
                    }
                }
                Logger4Net.Write(LogLevel.Trace, "Save selected pages on save action.");
                base.Is_BusyModel.SetBusyIndicator(true, "Saving pages on save action.. Please wait...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = true });
                // The settings object from the bag is stored on the plan as its ToString text,
                // which SaveTestPlanData then feeds to Settings.LoadSettings.
                var tempsetting = CurrentStep.Parameters.GetParameterValue(ConstantNames.Settings);
                if (tempsetting != null)
                    TestPlan.Settings = tempsetting.ToString();
                // Task.Run with a Task-returning delegate waits for the inner task, so test cases
                // are written only after the plan save has finished.
                await Task.Run(SaveTestPlanData);
                await Task.Run(SaveTestCases);
                isSaved = true;
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
            }

            return isSaved;
        }

        /// <summary>
        /// Writes the plan itself. IsSaved is cleared first and set true only after the database
        /// call, so an exception leaves the step marked unsaved. Assigning TestPlan from the bag
        /// reruns SetGroupsSelection for the plan. A plan missing from its folder is announced with
        /// Add and written with SaveToDataBase only if its Id is still 0; a plan already in the
        /// folder is announced with Update and written with UpdateToDatabase. Afterwards, the plan
        /// and the settings reloaded from their own text are written back to the bag.
        /// </summary>
        private async Task SaveTestPlanData()
        {
            CurrentStep.IsSaved = false;
            if (TestPlan == null || GlobalSharedData.Instance.IsServer)
                return;
            Is_BusyModel.ChangeMessage("Validating test plan data.. Please wait...");

            this.TestPlan = CurrentStep.Parameters.GetParameterValue(ConstantNames.TestPlan) as TestPlan;
            Settings.LoadSettings(TestPlan.Settings.ToString());
            Logger4Net.Write(LogLevel.Trace, "Saving test plan Data.");
            Is_BusyModel.ChangeMessage("Saving test plan data.. Please wait...");
            var tpActionDetails = new TestPlanActionDetails() { TPAction = default(TestPlanAction), TestPlan = TestPlan };
            TestPlan dwh_temp = TreeModelData.Instance.TestPlanCollection.Where(c => c.TestPlanId == TestPlan.TestPlanId).FirstOrDefault();
            TestPlan node = dwh_temp.Children.Where(s => s.Id == TestPlan.Id).FirstOrDefault();
            if (node == null)
            {
                tpActionDetails.TPAction = TestPlanAction.Add;
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = tpActionDetails });
                if (TestPlan.Id == 0)
                {
                    TestPlanManager.SaveToDataBase(TestPlan) ;
                }
            }
            else
            {
                tpActionDetails.TPAction = TestPlanAction.Update;
                EventsHandler.RaiseOnSave(TestPlan, new CommonEventArgs() { Data = tpActionDetails });
                TestPlanManager.UpdateToDatabase(TestPlan);
            }
            CurrentStep.IsSaved = true;
            Is_BusyModel.ChangeMessage("Loading..");
            // For a new plan of either BISoftware type checked here, Settings is replaced with
            // defaults and ParallelReports is set to 1, matching the rule in the Settings getter;
            // the LoadSettings call below reloads the object from its own text.
            if (TestPlan.IsNew && (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.QLIK))
                Settings = new DataCompareSettings();
            if (TestPlan.BIModel.BI_Type.softwareType == BISoftware.TABLEAU || TestPlan.BIModel.BI_Type.softwareType == BISoftware.QLIK)
            {
                if (TestPlan.IsNew)
                    Settings.ParallelReports = 1;
            }
            Settings.LoadSettings(Settings.ToString());
            CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
            CurrentStep.Parameters.SetParameterValue(ConstantNames.Settings, Settings);
        }

        /// <summary>
        /// Writes each test case in the bag's collection, in parallel. A TestCaseId of 0 is
        /// inserted through SavePages, a positive id is updated through UpdatePages and has IsDirty
        /// cleared, and a negative id is skipped. Has_UnsavedData is cleared once Parallel.ForEach
        /// returns, which is after all items have run.
        /// </summary>
        private async Task SaveTestCases()
        {
            DataCompareModel_Collection = CurrentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel_Collection) as DataCompareModelCollection;
            int noOfThreads = 0;
            // The SaveRecordsInParallel setting caps the parallelism: "4" allows four concurrent
            // writes, while null, text that does not parse, or 0 gives 1. A negative number such
            // as -1 passes through, and a MaxDegreeOfParallelism of -1 means no limit.
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["SaveRecordsInParallel"], out noOfThreads);
            var options = new ParallelOptions() { MaxDegreeOfParallelism = noOfThreads == 0 ? 1 : noOfThreads };

            Parallel.ForEach(DataCompareModel_Collection, options, runModel =>
            {
                if (runModel.TestCaseId == 0)
                {
                    DBHelper.SavePages(TestPlan, runModel);
                }
                else if (runModel.TestCaseId > 0)
                {
                    DBHelper.UpdatePages(TestPlan, runModel);
                    runModel.IsDirty = false;
                }
            });

            TestPlan.Has_UnsavedData = false;
        }
        #endregion Save

        /// <summary>
        /// Refuses while busy, with an alert on clients. Otherwise it raises the DC save event
        /// named "Start" and then a menu selection tagged "Home". That second event reaches
        /// EventsHandler_OnMenuSelectionChanged, which selects Root, and the root branch of
        /// SelectedDCITEM navigates to Add Reports.
        /// </summary>
        private void OpenHomeAction(object obj)
        {
            try
            {
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, 
                                Header = "Alert", Owner = Application.Current.MainWindow });
                        });
                    }
                    return;
                }
                EventsHandler.RaiseOnDCTPSave(this, new CommonEventArgs() { Name = "Start", Data = this.TestPlan });
                EventsHandler.RaiseOnMenuSelectionChanged(this, new CommonEventArgs() { Tag = "Home", Data = this.TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        private void StartNavigationAction(string item)
        {
            // busyRefused records that the busy indicator belonged to another operation, so the
            // finally block leaves it on. Otherwise, Next or Back moves the wizard page and the
            // start-menu event is raised to all instances with this Tag and plan; the indicator is
            // then cleared unless data is still loading.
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
                            RadWindow.Alert(new DialogParameters
                          { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, 
                              Header = "Alert", Owner = Application.Current.MainWindow });
                        });
                    }
                    return;
                }
                if (item != null)
                {
                    if (item.ToString() == "Next")
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWizard_SelectedPageIndex = 1;
                        });
                    }
                    else if (item.ToString() == "Back")
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWizard_SelectedPageIndex = 0;
                        });
                    }
                }
                EventsHandler.RaiseOnStartMenuSelectionChanged(this, new CommonEventArgs() { Tag = item, Data = this.TestPlan });
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                if (!busyRefused && !Is_BusyModel.IsStillLoadingData)
                {
                    Is_BusyModel.SetBusyIndicator(false);
                }
            }
        }

        /// <summary>
        /// Client only, and refused while busy. It saves through SaveAction on a worker thread and,
        /// only when that returns true, reloads DataCompare_Model from the bag and raises the
        /// properties-open event, so this path opens properties only after a successful save.
        /// </summary>
        private async void PropertiesAction()
        {
            try
            {
                if (GlobalSharedData.Instance.IsServer)
                    return;
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, 
                                Header = "Alert", Owner = Application.Current.MainWindow });
                        });
                    }
                    return;
                }
                bool isSaved = await Task.Run(SaveAction);
                if (isSaved)
                {
                    DataCompare_Model = CurrentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
                    EventsHandler.RaiseOnPropertiesOpenChanged(this, new CommonEventArgs() { Tag = "Home", Data = this.TestPlan });
                }
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
        }

        /// <summary>
        /// Navigates to the Run step. It refuses while busy; otherwise it shows the busy indicator,
        /// stores TestPlan in the bag and publishes CurrentStep with NavigateToName "Run", which
        /// CurrentStepChangeRequest matches to step Id 3. startedBusy makes the finally block clear
        /// only an indicator this method turned on.
        /// </summary>
        private void OpenRunAction(object obj)
        {
            bool startedBusy = false;
            try
            {
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350,  TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, 
                                Header = "Alert", Owner = Application.Current.MainWindow });
                        });
                    }
                    return;
                }
                startedBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = true });
                CurrentStep.NavigateToName = "Run";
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
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan ,IsBusy=false});
                }
            }
        }

        /// <summary>
        /// Navigates back to the Start step like OpenRunAction, but with no busy check and no
        /// startedBusy flag. The finally block always clears the busy indicator and raises the
        /// not-busy event, even when the method returned early because CurrentStep or its
        /// Parameters was null.
        /// </summary>
        private void EditTestPlanAction(object obj)
        {
            try
            {
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                Is_BusyModel.SetBusyIndicator(true, "Loading test plan...");

                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = true });
                CurrentStep.NavigateToName = "Start";
                CurrentStep.Parameters.SetParameterValue(ConstantNames.TestPlan, TestPlan);
                EventAggManager.Publish<ProgressBarItem>(CurrentStep, ApplicationEventAggregator.Instance.EventAggregator);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan , IsBusy= false  });
            }
        }

        /// <summary>
        /// Same flow as OpenRunAction with NavigateToName "Run History", which selects step Id 4.
        /// </summary>
        private void OpenRunHistoryAction(object obj)
        {
            bool startedBusy = false;
            try
            {
                if (CurrentStep == null || CurrentStep.Parameters == null)
                    return;
                if (Is_BusyModel.IsBusy)
                {
                    if (!GlobalSharedData.Instance.IsServer)
                    {
                        ApplicationDispatcher.Instance.Dispatch(() =>
                        {
                            RadWindow.Alert(new DialogParameters
                            { Content = new System.Windows.Controls.TextBlock() { MaxWidth = 350, TextWrapping = System.Windows.TextWrapping.Wrap, Text = GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage("0xBIV273").ToString() }, 
                                Header = "Alert", Owner = Application.Current.MainWindow });
                        });
                    }
                    return;
                }
                startedBusy = true;
                Is_BusyModel.SetBusyIndicator(true, "Navigating ...");
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = true });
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
                    EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
                }
            }
        }

        #region load savedtestcases
        /// <summary>
        /// Loads the saved test cases for this plan and its first BI connection, then stores them
        /// in DataCompareModel_Collection and under the same key in the bag, which is where
        /// SaveTestCases reads them. The finally block clears the busy indicator and raises the
        /// not-busy event whether or not the load succeeded.
        /// </summary>
        private async Task LoadSavedTestCases()
        {
            try
            {
                Logger4Net.Write(LogLevel.Trace, "Loading test case details.");
                Is_BusyModel.ChangeMessage("Loading test case details.. Please wait...");
                DataCompareModelCollection pages = DBHelper.LoadPages(TestPlan, Selected_bIConnection_one);
                DataCompareModel_Collection = pages;
                CurrentStep.Parameters.SetParameterValue(ConstantNames.DataCompareModel_Collection, DataCompareModel_Collection);
            }
            catch (Exception ex)
            {
                Logger4Net.WriteException(ex);
            }
            finally
            {
                Is_BusyModel.SetBusyIndicator(false);
                EventsHandler.RaiseOnBusyCursorChanged(TestPlan, new CommonEventArgs() { Data = this.TestPlan, IsBusy = false });
            }
        }

        #endregion load savedtestcases

        /// <summary>
        /// Takes DataCompare_Model from the bag; a null or differently typed value makes the next
        /// read of DataCompare_Model create an empty model.
        /// </summary>
        public void RefreshModelLoaded()
        {
            DataCompare_Model = CurrentStep.Parameters.GetParameterValue(ConstantNames.DataCompareModel) as DataCompareModel;
        }
    }
}
