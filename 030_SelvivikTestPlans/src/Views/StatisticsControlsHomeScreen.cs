using System.Windows.Controls;
using Selvivik.Entities;
using Selvivik.TestPlans.Views;

namespace Selvivik.TestPlans
{
    /// <summary>
    /// The run, run history and statistics pages of a dashboard plan in one tab control, all
    /// bound to the plan's view model.
    /// </summary>
    public class StatisticsControlsHomeScreen : UserControl
    {
        public StatisticsControlsHomeScreen()
        {
            TabControl tabs = new TabControl();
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
    }
}
