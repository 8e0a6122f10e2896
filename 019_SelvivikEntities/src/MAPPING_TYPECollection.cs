/*
 * Observable list of MAPPING_TYPE rows, with constructors and an Add overload that append items
 * one at a time in source order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selvivik.Entities
{
    public class MAPPING_TYPECollection : ObservableCollection<MAPPING_TYPE>
    {
        public MAPPING_TYPECollection() : base() { }
        /// <summary>
        /// Adds the model even when it is null.
        /// </summary>
        public MAPPING_TYPECollection(MAPPING_TYPE model) : base()
        {
            this.Add(model);
        }
        public MAPPING_TYPECollection(IEnumerable<MAPPING_TYPE> collection) : base()
        {
            foreach (MAPPING_TYPE item in collection)
            {
                this.Add(item);
            }
        }
        public MAPPING_TYPECollection(MAPPING_TYPECollection collection) : base()
        {
            foreach (MAPPING_TYPE model in collection)
            {
                this.Add(model);
            }
        }

        /// <summary>
        /// Appends each element by reference, raising one CollectionChanged event per item. A null
        /// argument throws when enumerated. Passing this same collection modifies it while
        /// enumerating, which throws.
        /// </summary>
        public void Add(MAPPING_TYPECollection collection)
        {
            foreach (MAPPING_TYPE model in collection)
            {
                this.Add(model);
            }
        }
    }
}
