using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.Behaviours
{
    /// <summary>
    /// An entry of the Power BI report plan's explorer menu: Home and, for a saved plan, its
    /// Properties, Run and Run History entries.
    /// </summary>
    public class MenuItem
    {
        public string Header { get; set; }

        public string PreviewHeader { get; set; }

        public ObservableCollection<MenuItem> Children { get; set; }

        public MenuItem()
        {
            Children = new ObservableCollection<MenuItem>();
        }
    }
}
