/*
 * Holds a tree node for a menu: a header, a preview header and child nodes. The child collection
 * starts empty, so children can be added without a null check.
 */
using System.Collections.ObjectModel;

namespace Selvivik.TestPlans.BIDataCompare.Behaviors
{
    public class DCMenuItem
    {
        public DCMenuItem()
        {
            this.Children = new ObservableCollection<DCMenuItem>();
        }

        public string Header { get; set; }

        public string PreviewHeader { get; set; }

        public ObservableCollection<DCMenuItem> Children { get; set; }
    }
}
