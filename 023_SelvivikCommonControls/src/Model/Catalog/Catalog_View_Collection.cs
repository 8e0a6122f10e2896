/*
 * An observable list of Catalog_View items. Each constructor fills it from an ordered sequence,
 * any sequence or another Catalog_View_Collection by calling Add for each item in turn, so source
 * order and duplicates are kept. A null source throws when the foreach starts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class Catalog_View_Collection : ObservableCollection<Catalog_View>
    {
        #region Constructors

        public Catalog_View_Collection() : base()
        {
        }

        public Catalog_View_Collection(IOrderedEnumerable<Catalog_View> collection) : base()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public Catalog_View_Collection(System.Collections.Generic.IEnumerable<Catalog_View> collection) : base()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public Catalog_View_Collection(Catalog_View_Collection collection) : base()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }
        /// <summary>
        /// Appends the items one at a time, raising a separate CollectionChanged event for each.
        /// Passing this same collection to itself adds the first item and then throws
        /// InvalidOperationException, because the list changes while it is being enumerated.
        /// </summary>
        public void Add(Catalog_View_Collection collection)
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }
        #endregion
    }
}
