// Stand-in for Telerik UI for WPF: AddRange on any collection.
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    public static class CollectionExtensions
    {
        /// <summary>Adds every item, in order, to the collection (for a dictionary: every pair).</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
