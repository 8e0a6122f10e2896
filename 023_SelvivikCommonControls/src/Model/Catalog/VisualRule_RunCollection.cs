/*
 * An observable list of VisualRule_Run items. Each constructor fills it from an ordered sequence,
 * any sequence or another VisualRule_RunCollection by calling Add for each item in turn, so source
 * order and duplicates are kept. A null source throws when the foreach starts.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Catalog
{
    public class VisualRule_RunCollection : ObservableCollection<VisualRule_Run>
    {
        #region Constructors

        public VisualRule_RunCollection() : base()
        {
        }

        public VisualRule_RunCollection(IOrderedEnumerable<VisualRule_Run> collection) : base()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public VisualRule_RunCollection(System.Collections.Generic.IEnumerable<VisualRule_Run> collection) : base()
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        public VisualRule_RunCollection(VisualRule_RunCollection collection) : base()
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
        public void Add(VisualRule_RunCollection collection)
        {
            foreach (var item in collection)
            {
                Add(item);
            }
        }
        #endregion
    }
}
