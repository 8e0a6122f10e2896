/*
 * Holds physical query models in an observable list, with constructors and an overload that add
 * items one at a time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class PhysicalQueryModelCollection : ObservableCollection<PhysicalQueryModel>
    {
        public PhysicalQueryModelCollection() : base() { }

        public PhysicalQueryModelCollection(PhysicalQueryModel model) : base()
        {
            Add(model);
        }
        public PhysicalQueryModelCollection(IEnumerable<PhysicalQueryModel> collection) : base()
        {           
            foreach (var item in collection)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Each item goes through the single-item Add, so listeners get one notification per item;
        /// passing this same collection throws, since it changes while being enumerated.
        /// </summary>
        public void Add(PhysicalQueryModelCollection collection)
        {         
            foreach (var item in collection)
            {
                Add(item);
            }
        }
    }
}
