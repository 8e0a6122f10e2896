/*
 * Represents one menu tree node with two labels and a child list that starts empty, so children
 * can be added immediately.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Report
{
    public class RCMenuItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        public ObservableCollection<RCMenuItem> Children { get; set; }
        public RCMenuItem()
        {
            Children = new ObservableCollection<RCMenuItem>();
        }
    }
}
