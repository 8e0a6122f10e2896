/*
 * A menu node with a header, a preview header and child nodes forming a tree; Children starts as
 * an empty collection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.BISecurity.Behaviours
{
    public class SCMenuItem
    {
        public string Header { get; set; }

        public string PreviewHeader { get; set; }

        public ObservableCollection<SCMenuItem> Children { get; set; }

        public SCMenuItem()
        {
            Children = new ObservableCollection<SCMenuItem>();            
        }
    }
}
