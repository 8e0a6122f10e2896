/*
 * Tree node holding header texts and child nodes; the constructor gives Children an empty
 * collection ready for additions.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model
{
    public class ExplorerItem
    {
        public string Header { get; set; }
        public string PreviewHeader { get; set; }
        public ObservableCollection<ExplorerItem> Children { get; set; }

        public ExplorerItem()
        {
            Children = new ObservableCollection<ExplorerItem>();
        }
    }
}
