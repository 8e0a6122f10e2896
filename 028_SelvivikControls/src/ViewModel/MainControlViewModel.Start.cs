using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Selvivik.Common;
using Selvivik.Common.Command;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;

namespace Selvivik.Controls.ViewModel
{
    /// <summary>
    /// The main screen's view model: made by the composition container for MainControl, it listens
    /// to the program's events and shows the menu entry a navigation names.
    /// </summary>
    [Export(typeof(MainControlViewModel))]
    public partial class MainControlViewModel
    {
        private ProgressBarItem _currentStep;
        private TestPlan_Collection _testPlanCollection;
        private DelegateCommand<object> _sortTestPlansCommand;
        private DelegateCommand<object> _closeApplicationCommand;
        private DelegateCommand<object> _exitApplicationCommand;
        private DelegateCommand<object> _busyIndicatorCommand;
        private DelegateCommand<object> _deleteTestPlansCommand;
        private DelegateCommand<object> _duplicateTestPlanCommand;
        private DelegateCommand<object> _newWizardCommand;

        public MainControlViewModel()
        {
            OrderbyFormat = "Ascending";
            OrderbyDateFormat = "Ascending";
            MenuItems = new ObservableCollection<Menu_Item_Model>();
            foreach (string text in new[] { "Home", "BI Connections", "DB Connections", "Test Plans", "Work Area", "Run History", "Scheduler", "Admin options", "Security" })
                MenuItems.Add(new Menu_Item_Model { Title = text, Text = text });

            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnRefreshSession += EventsHandler_OnSessionRefreshed;
            EventsHandler.OnNotifySave += EventsHandler_OnNotifySave;
            EventsHandler.OnSave += EventsHandler_OnSave;
            EventsHandler.OnBICatalogSave += EventsHandler_OnBICatalogSave;
            EventsHandler.OnInitalize += EventsHandler_OnInitalize;
            EventsHandler.OnNavigateToRunHistory += EventsHandler_OnNavigateToRunHistory;
            EventsHandler.OnNewWizard += EventsHandler_OnNotifyNewWizard;
            EventsHandler.OnAdd += DoActionForBIModelTreeItem;
            EventsHandler.OnDBAdd += EventsHandler_OnDBAdd;
            EventsHandler.OnNavigate += EventsHandler_OnNavigate;
            CurrentStep = new ProgressBarItem { Text = "Home" };
        }

        /// <summary>The menu entries of the main screen; MenuItemControlBehaviour shows the view of each.</summary>
        public ObservableCollection<Menu_Item_Model> MenuItems { get; private set; }

        /// <summary>The menu entry shown now (MenuItemControlBehaviour.CurrentStep).</summary>
        public ProgressBarItem CurrentStep
        {
            get { return _currentStep; }
            set
            {
                _currentStep = value;
                OnPropertyChanged(() => CurrentStep);
            }
        }

        /// <summary>The plan last opened in a tab, which a dragged connection is checked against.</summary>
        public TestPlan CurrentWizard { get; set; }

        public Repository SelectedRepository
        {
            get { return TreeModelData.Instance.SelectedRepository; }
        }

        public TestPlan_Collection TestPlanCollection
        {
            get { return _testPlanCollection ?? TreeModelData.Instance.TestPlanCollection; }
            set
            {
                _testPlanCollection = value;
                OnPropertyChanged(() => TestPlanCollection);
            }
        }

        /// <summary>Direction of the next sort by name: "Ascending" or "Descending".</summary>
        public string OrderbyFormat { get; set; }

        /// <summary>Direction of the next sort by creation date.</summary>
        public string OrderbyDateFormat { get; set; }

        public DelegateCommand<object> SortTestPlansCommand
        {
            get { return _sortTestPlansCommand ?? (_sortTestPlansCommand = new DelegateCommand<object>(SorttestplansAction)); }
        }

        /// <summary>Logs out: closes the sessions and plans and starts the program again.</summary>
        public DelegateCommand<object> CloseApplicationCommand
        {
            get { return _closeApplicationCommand ?? (_closeApplicationCommand = new DelegateCommand<object>(CloseApplication)); }
        }

        public DelegateCommand<object> ExitApplicationCommand
        {
            get { return _exitApplicationCommand ?? (_exitApplicationCommand = new DelegateCommand<object>(DoActionForApplicationClosing)); }
        }

        public DelegateCommand<object> BusyIndicatorCommand
        {
            get { return _busyIndicatorCommand ?? (_busyIndicatorCommand = new DelegateCommand<object>(DoActionForBusyIndicator)); }
        }

        /// <summary>Deletes the plans ticked in the test plans page (TreeData.TestPlan_Collection_List).</summary>
        public DelegateCommand<object> DeleteTestPlansCommand
        {
            get { return _deleteTestPlansCommand ?? (_deleteTestPlansCommand = new DelegateCommand<object>(item => DeleteTestplansHandler())); }
        }

        /// <summary>Duplicates the saved plan given (a plan under its plan type in the test plans page).</summary>
        public DelegateCommand<object> DuplicateTestPlanCommand
        {
            get
            {
                return _duplicateTestPlanCommand ?? (_duplicateTestPlanCommand = new DelegateCommand<object>(item =>
                {
                    var plan = item as TestPlan;
                    if (plan != null && plan.HasParent)
                        DuplicateTestPlanHandler(plan);
                }));
            }
        }

        /// <summary>
        /// Opens the work-area tab of the name given (AddToControl: "RunHistory", "Query", "Data Models",
        /// "Rule Views", "Rules", "Test Suites", "Config"), and shows the work area.
        /// </summary>
        public DelegateCommand<object> NewWizardCommand
        {
            get
            {
                return _newWizardCommand ?? (_newWizardCommand = new DelegateCommand<object>(item =>
                {
                    EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "Work Area" });
                    NewWizardAction(item);
                }));
            }
        }

        /// <summary>
        /// A navigation to the menu entry e.Name: e.Data carries the entry's parameters, or the
        /// object the entry opens (a test plan for the work area).
        /// </summary>
        private void EventsHandler_OnNavigate(object sender, CommonEventArgs e)
        {
            var step = new ProgressBarItem { Text = e.Name };
            if (e.Data is ProgressBarItem)
            {
                foreach (var parameter in ((ProgressBarItem)e.Data).Parameters)
                    step.Parameters.SetParameterValue(parameter.Key, parameter.Value);
            }
            else if (e.Data != null)
                step.Parameters.SetParameterValue("Test Plan Object", e.Data);
            CurrentStep = step;
        }

        /// <summary>
        /// A new DB connection (Home's "Add DB Connection", a plan's start page): the DB connection
        /// form on the DB Connections page, for the model raised.
        /// </summary>
        private void EventsHandler_OnDBAdd(object sender, CommonEventArgs e)
        {
            DBModel model = sender as DBModel ?? new DBModel();
            var step = new ProgressBarItem { Text = "DB Connections" };
            step.Parameters.SetParameterValue("DB_NewConnection", model);
            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "DB Connections", Data = step });
            EventsHandler.RaiseOnNavigate_DBConnections(this, new CommonEventArgs { Name = "DB_NewConnection", Data = model });
        }

        /// <summary>
        /// Opens the BI connection wizard on the BI Connections page for a new connection (or a new
        /// user or site of one).
        /// </summary>
        private void AddBIConnectionAction(BIModel model)
        {
            var step = new ProgressBarItem { Text = "BI Connections" };
            step.Parameters.SetParameterValue("BI_NewConnection", model);
            EventsHandler.RaiseOnNavigate(this, new CommonEventArgs { Name = "BI Connections", Data = step });
            EventsHandler.RaiseOnNavigate_BIConnections(this, new CommonEventArgs { Name = "BI_NewConnection", Data = model });
        }
    }
}
