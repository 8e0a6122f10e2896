using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Selvivik.Common.Events;
using Selvivik.Data;
using Selvivik.Entities;
using Selvivik.Lib;
using Selvivik.TestPlans.Behaviours;
using Telerik.Windows.Data;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>
    /// The Power BI report plan's host: its steps (Start, Add Reports, Run, Run History), the plan
    /// and connection the steps read from their parameters, and the explorer menu of a saved plan.
    /// A step asks for another step by publishing itself with NavigateToName set.
    /// </summary>
    public class PowerBIReportHostViewModel : SchedulerViewModelBase, IViewModel
    {
        private readonly ParametersCollection _parameters = new ParametersCollection();

        public PowerBIReportHostViewModel()
        {
            _parameters.SetParameterValue(ConstantNames.UniqeKey, Guid.NewGuid().ToString().Replace("-", string.Empty));
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "CurrentStep" && CurrentStep != null)
                {
                    CurrentStep.Parameters = _parameters;
                }
            };
            EventAggManager.Subscribe<ProgressBarItem>(CurrentStepChangeRequest, ApplicationEventAggregator.Instance.EventAggregator);
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.LoggingEvent += EventsHandler_LoggingEvent;
        }

        /// <summary>A line a step of this plan logs (its Name) is added to the Log panel.</summary>
        private void EventsHandler_LoggingEvent(object sender, CommonEventArgs e)
        {
            if (e.Plan == TestPlan)
                LogUi += string.Format("{0:T} {1}{2}", DateTime.Now, e.Name, Environment.NewLine);
        }

        private string _logUi = string.Empty;
        /// <summary>The Log panel's text.</summary>
        public string LogUi
        {
            get { return _logUi; }
            set { _logUi = value; OnPropertyChanged(() => LogUi); }
        }

        private ICollectionView _notifications;
        /// <summary>
        /// The plan's e-mail contacts the Notifications panel lists and edits, read from the
        /// repository when first shown; a run e-mails its results to them.
        /// </summary>
        public ICollectionView Notifications
        {
            get
            {
                if (_notifications == null)
                {
                    ObservableCollection<Notification> contacts = new ObservableCollection<Notification>();
                    foreach (NotifyModel contact in TreeModelData.Instance.GetNotificaitons(TestPlan))
                        contacts.Add(new Notification(contact.NAME, contact.EMAIL_ADDRESS, contact.EMAIL_SUBSCRIPTION == "Y" ? Notification.NotificationType.SubscriptionType : Notification.NotificationType.NotificationType, contact.ID, TestPlan));
                    _notifications = new QueryableCollectionView(contacts);
                }
                return _notifications;
            }
        }

        private Selvivik.Common.Command.DelegateCommand _saveNotifyCommand;
        /// <summary>Stores the Notifications panel's contacts for the plan.</summary>
        public Selvivik.Common.Command.DelegateCommand SaveNotifyCommand
        {
            get
            {
                if (_saveNotifyCommand == null)
                    _saveNotifyCommand = new Selvivik.Common.Command.DelegateCommand(() => EventsHandler.RaiseOnNotifySave(this, new CommonEventArgs { Tag = Notifications, Plan = TestPlan }));
                return _saveNotifyCommand;
            }
        }

        /// <summary>
        /// A step of this plan names the step to show by its tag (the start step's save names
        /// "Home", Add Reports); menu changes of other plans are ignored.
        /// </summary>
        private void EventsHandler_OnMenuSelectionChanged(object sender, CommonEventArgs e)
        {
            ProgressBarItem step = e.Data == TestPlan ? TestPlanSteps.FirstOrDefault(s => s.Tag.Equals(e.Tag)) : null;
            if (step != null && step != CurrentStep)
                CurrentStep = step;
        }

        private TestPlan _testPlan = new TestPlan();
        public TestPlan TestPlan
        {
            get { return _testPlan; }
            set
            {
                _testPlan = value;
                Test_Plan = value;
                _parameters.SetParameterValue(ConstantNames.TestPlan, value);
                LoadExplorerItems();
                CurrentStep = TestPlanSteps.FirstOrDefault();
                OnPropertyChanged(() => TestPlan);
            }
        }

        private ObservableCollection<ProgressBarItem> _testPlanSteps;
        public ObservableCollection<ProgressBarItem> TestPlanSteps
        {
            get
            {
                if (_testPlanSteps == null)
                {
                    _testPlanSteps = new ObservableCollection<ProgressBarItem>
                    {
                        new ProgressBarItem { Id = 1, Tab_id = 0, IsEnabled = true, IsSelected = true, Tag = "Properties", Text = "Start", Progress = 25, TPType = TPType.PowerBIReport, Is_MainControl = true },
                        new ProgressBarItem { Id = 2, Tab_id = 1, IsEnabled = true, Tag = "Home", Text = "Add Reports", Progress = 50, TPType = TPType.PowerBIReport, Is_MainControl = true },
                        new ProgressBarItem { Id = 3, Tab_id = 2, IsEnabled = true, Tag = "Run", Text = "Run", Progress = 75, TPType = TPType.PowerBIReport, Is_MainControl = true },
                        new ProgressBarItem { Id = 4, Tab_id = 3, IsEnabled = true, Tag = "Run History", Text = "Run History", Progress = 100, TPType = TPType.PowerBIReport, Is_MainControl = true }
                    };
                }
                return _testPlanSteps;
            }
        }

        private BIModel _selectedBiConnection;
        public BIModel Selected_BIConnection
        {
            get { return _selectedBiConnection; }
            set
            {
                _selectedBiConnection = value;
                TestPlan.BIModel = value;
                _parameters.SetParameterValue(ConstantNames.SelectedBIConnection, value);
                OnPropertyChanged(() => Selected_BIConnection);
            }
        }

        /// <summary>The Power BI connections of the connection tree, which the start step offers.</summary>
        public BIModelCollection BICollection
        {
            get
            {
                BIModel pool = TreeModelData.Instance.Collection.FirstOrDefault();
                return new BIModelCollection(pool == null ? new List<BIModel>() : pool.Children.Where(c => c.BI_Type.softwareType == BISoftware.POWER_BI).ToList());
            }
        }

        private MenuItem _root;
        public MenuItem Root
        {
            get { return _root; }
            set
            {
                _root = value;
                OnPropertyChanged(() => Root);
            }
        }

        private MenuItem _selectedDCITEM;
        public MenuItem SelectedDCITEM
        {
            get { return _selectedDCITEM; }
            set
            {
                _selectedDCITEM = value;
                OnPropertyChanged(() => SelectedDCITEM);
            }
        }

        /// <summary>
        /// Home, with Properties, Run and Run History under it once the plan is saved.
        /// </summary>
        private void LoadExplorerItems()
        {
            MenuItem root = new MenuItem { Header = "Home", PreviewHeader = "Home" };
            if (TestPlan != null && TestPlan.Id > 0)
            {
                foreach (string header in new[] { "Properties", "Run", "Run History" })
                {
                    root.Children.Add(new MenuItem { Header = header, PreviewHeader = header });
                }
            }
            Root = root;
        }

        /// <summary>
        /// Moves to the step a Power BI report step of this plan asks for; requests of other
        /// plans (another unique key) are ignored.
        /// </summary>
        public void CurrentStepChangeRequest(ProgressBarItem item)
        {
            if (item == null || item.TPType != TPType.PowerBIReport || item.Parameters == null)
                return;
            string key = _parameters.GetParameterStringValue(ConstantNames.UniqeKey);
            if (!key.Equals(item.Parameters.GetParameterStringValue(ConstantNames.UniqeKey), StringComparison.InvariantCultureIgnoreCase))
                return;
            ProgressBarItem step = TestPlanSteps.FirstOrDefault(s => s.Text.Equals(item.NavigateToName, StringComparison.InvariantCultureIgnoreCase));
            if (step != null)
            {
                CurrentStep = step;
            }
        }

        public void OnViewModelLoaded()
        {
        }

        public void RefreshModelLoaded()
        {
            LoadExplorerItems();
        }

        public void DisposeViewModel()
        {
            EventsHandler.OnMenuSelectionChanged -= EventsHandler_OnMenuSelectionChanged;
            EventsHandler.LoggingEvent -= EventsHandler_LoggingEvent;
        }
    }
}
