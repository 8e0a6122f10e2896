using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.BISubjectArea.Behaviors
{
    /// <summary>
    /// An entry of the subject-area plan's menu (Home with Run, Run History and Properties).
    /// </summary>
    public class SAMenuItem
    {
        public string Header { get; set; }

        public ObservableCollection<SAMenuItem> Children { get; set; }

        public SAMenuItem()
        {
            Children = new ObservableCollection<SAMenuItem>();
        }
    }
}
