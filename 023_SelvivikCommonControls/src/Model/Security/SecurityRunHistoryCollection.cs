/*
 * Holds an observable list of SecurityRunHistory records. The constructor and the Add overload
 * copy items in one by one, so each item raises its own collection-change event.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.Security
{
    public class SecurityRunHistoryCollection : ObservableCollection<SecurityRunHistory>
    {
        public SecurityRunHistoryCollection()
        {
        }

        public SecurityRunHistoryCollection(IEnumerable<SecurityRunHistory> collection)
        {
            foreach (var securityRunHistory in collection)
            {
                Add(securityRunHistory);
            }
        }

        /// <summary>
        /// Appends the given collection's items in order. Passing this same collection throws,
        /// because it is modified while being enumerated.
        /// </summary>
        public void Add(SecurityRunHistoryCollection collection)
        {
            foreach (var securityRunHistory in collection)
            {
                Add(securityRunHistory);
            }
        }
    }
}
