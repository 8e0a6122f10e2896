using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.ViewModel;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// The run, run history and statistics pages of a dashboard plan in one tab control, all
    /// bound to the plan's view model.
    /// </summary>
    public class StatisticsControlsHomeScreen : UserControl
    {
        private readonly TabControl tabs = new TabControl();

        public StatisticsControlsHomeScreen()
        {
            tabs.Items.Add(new TabItem { Header = "Run", Content = new ResultsView() });
            tabs.Items.Add(new TabItem { Header = "Run History", Content = new RunHistoryView() });
            tabs.Items.Add(new TabItem { Header = "Statistics", Content = new StatisticsView() });
            Content = tabs;
        }

        /// <summary>
        /// The view model the pages bind to.
        /// </summary>
        public object Datacontext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }

        public TestPlan TestPlan { get; set; }

        /// <summary>
        /// Brings the page of the screen asked for (run, run history or statistics) to the front.
        /// </summary>
        public BIEntityTag Screen
        {
            set { tabs.SelectedIndex = (int)value - (int)BIEntityTag.RunControl; }
        }
    }
}
