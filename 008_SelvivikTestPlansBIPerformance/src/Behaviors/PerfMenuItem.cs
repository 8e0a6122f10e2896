using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.BIPerformance.Behaviors
{
    /// <summary>
    /// A node of the performance plan's navigation menu: its header text and its child nodes.
    /// </summary>
    public class PerfMenuItem
    {
        public string Header { get; set; }

        public ObservableCollection<PerfMenuItem> Children { get; set; }
    }
}
