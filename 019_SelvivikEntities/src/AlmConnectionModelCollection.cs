/*
 * Observable list of ALMConnectionModel items, adding nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class AlmConnectionModelCollection : ObservableCollection<ALMConnectionModel>
    {
        public AlmConnectionModelCollection() : base() { }
    }
}
