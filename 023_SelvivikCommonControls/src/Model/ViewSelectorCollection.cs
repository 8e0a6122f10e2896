using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// Observable list of view selectors, built empty or from another list.
    /// </summary>
    public class ViewSelectorCollection : ObservableCollection<ViewSelector>
    {
        public ViewSelectorCollection() : base() { }

        public ViewSelectorCollection(IEnumerable<ViewSelector> collection) : base()
        {
            foreach (ViewSelector model in collection)
            {
                Add(model);
            }
        }
    }
}
