using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Selvivik.Common;
using Selvivik.Common.Events;
using Selvivik.CommonControls.Model.Dashboard;
using Selvivik.Entities;
using Selvivik.TestPlans.Data;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIRegressionViewModel
    {
        /// <summary>
        /// The plan's five steps by Id (1 properties, 2 reports, 3 run, 4 run history,
        /// 5 statistics); only the properties step has a view of its own, the others are the home
        /// panel and the screens the menu offers.
        /// </summary>
        public BIRegressionViewModel()
        {
            string[] tags = { "Properties", "Home", "Run", "Run History", "Statistics" };
            string[] texts = { "0xBIV192", "0xBIV193", "0xBIV194", "0xBIV252", null };
            for (int i = 0; i < tags.Length; i++)
            {
                string text = texts[i] == null ? tags[i] : GlobalSharedData.Instance.ErrorMessageCodeCollection.GetMessage(texts[i]).ToString();
                TestPlanSteps.Add(new ProgressBarItem
                {
                    Id = i + 1,
                    Tab_id = i,
                    IsEnabled = true,
                    IsSelected = i == 0,
                    Tag = tags[i],
                    Text = text,
                    Command = TestPlanCommand,
                    Control = i == 0 ? new StartView() : null,
                    Back = i == 0 ? Visibility.Collapsed : Visibility.Visible,
                    Next = i == tags.Length - 1 ? Visibility.Collapsed : Visibility.Visible,
                    Progress = (i + 1) * 20
                });
                TestPlanSteps_Tab.Add(new ProgressBarItem { Id = i + 1, Tab_id = i, IsEnabled = true, IsSelected = i == 0, Tag = tags[i], Text = text, Command = TestPlanCommand });
            }
            InitializeData();
        }

        /// <summary>
        /// Subscribes the menu selection and the plan's handlers (a connection dropped on the plan,
        /// the tree's initialisation, the dashboard step's Next, page selectors saved), opens the
        /// plan on its first step with empty lists, makes the timers that write a running plan's
        /// case statuses (RunDataSaveTimer seconds) and the dashboards benchmarked so far while a
        /// benchmark goes on (BenchmarkDataSaveTimer seconds), and builds the menu: Home with Run,
        /// Run History, Properties and Statistics, whose headers the menu selection and the step
        /// tabs are matched with.
        /// </summary>
        private void InitializeData()
        {
            EventsHandler.OnMenuSelectionChanged += EventsHandler_OnMenuSelectionChanged;
            EventsHandler.OnChanged += EventsHandler_OnChanged;
            EventsHandler.OnInitalize += EventsHandler_OnInitalize;
            EventsHandler.OnDashboardNext += EventsHandler_OnDashboardNext;
            EventsHandler.OnPageSelectorsSave += EventsHandler_OnPageSelectorsSave;
            int seconds;
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["RunDataSaveTimer"], out seconds);
            timer = new System.Timers.Timer(System.Math.Max(seconds, 1) * 1000);
            timer.Elapsed += (s, e) => UpdateStatus();
            int.TryParse(ConfigSharedData.Instance.ConfigSettings["BenchmarkDataSaveTimer"], out seconds);
            bm_timer = new System.Timers.Timer(System.Math.Max(seconds, 1) * 1000);
            bm_timer.Elapsed += (s, e) => SaveDashboardCollection(DashboardCollection.ToList().Where(d => d.IsSelected && d.IsDirty).ToList());
            SelectedProgressItem = TestPlanSteps.FirstOrDefault();
            DashboardCollection = new DashboardModelCollection();
            RunHistoryCollection = new DashboardRunHistoryCollection();
            DashboardsRunResultCollection = new DashboardsRunModelCollection();
            StatistcsRunModelCollection = new DashboardsRunModelCollection();
            PieChartCollection = new ChartModelCollection();
            Root = new DSMenuItem { Header = "Home" };
            Root.Children = new ObservableCollection<DSMenuItem>
            {
                new DSMenuItem { Header = "Run" },
                new DSMenuItem { Header = "Run History" },
                new DSMenuItem { Header = "Properties" },
                new DSMenuItem { Header = "Statistics" }
            };
        }

        /// <summary>
        /// Credentials of a plan kept on the cloud; null while none were loaded, and the
        /// screens open without a check then.
        /// </summary>
        private CloudCredential cred;

        /// <summary>
        /// Lets a screen open with earlier credentials that failed validation.
        /// </summary>
        private bool old_cred_flag;

        /// <summary>
        /// This version keeps plans in the repository only and has no cloud store, so there is
        /// nothing to load and cred stays as it is.
        /// </summary>
        private Task Load_From_Cloud_Action()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// The plan's properties (its first step) are shown, as the Properties menu entry does.
        /// </summary>
        private Task LoadPropertiesScreen()
        {
            SelectedProgressItem = TestPlanSteps.First(s => s.Id == 1);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Writes the current status of every run item to its run row.
        /// </summary>
        private void UpdateStatus()
        {
            foreach (var runResult in DashboardsRunResultCollection.ToList())
                DBHelper.UpdateTestCaseRun(runResult, BIModel, TestPlan);
        }
    }

    /// <summary>
    /// Credentials loaded for a cloud plan, with the result of their validation.
    /// </summary>
    public class CloudCredential
    {
        public bool IsValidated { get; set; }
    }

    /// <summary>
    /// Which plan screen an event carries or selects.
    /// </summary>
    public enum BIEntityTag
    {
        HomePanel,
        RunControl,
        RunHistoryControl,
        StatisticsControl
    }
}
