using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace Selvivik.Entities
{
    /// <summary>
    /// implements an observable generic collection specialized for "RLS_PowerBI_Model"
    /// </summary>
    public class RLS_PowerBI_ModelCollection : ObservableCollection<RLS_PowerBI_Model>
    {
        #region "Constructor"
        /// <summary>
        /// empty constructor
        /// </summary>
        public RLS_PowerBI_ModelCollection()
        {
        }

        /// <summary>
        /// This constructor takes a collection as parameter.
        /// </summary>
        /// <param name="iEnumerable">"RLS_PowerBI_Model" collection</param>
        public RLS_PowerBI_ModelCollection(IEnumerable<RLS_PowerBI_Model> iEnumerable)
        {
            // The Clear call runs on a just-constructed, empty collection, so the result holds
            // exactly the items of the source in enumeration order.
            this.Clear();
            foreach (RLS_PowerBI_Model var in iEnumerable)
            {
                base.Add(var);
            }
        }

        /// <summary>
        /// This constructor takes a "RLS_PowerBI_Model" as parameter.
        /// </summary>
        /// <param name="model"></param>
        public RLS_PowerBI_ModelCollection(RLS_PowerBI_Model model)
        {
            // A null model is added as a null entry, since no check is made here.
            base.Add(model);
        }

        /// <summary>
        /// This constructor takes a "RLS_PowerBI_ModelCollection" as parameter.
        /// </summary>
        /// <param name="collection"></param>
        public RLS_PowerBI_ModelCollection(RLS_PowerBI_ModelCollection collection)
        {
            this.Clear();
            foreach (RLS_PowerBI_Model var in collection)
            {
                base.Add(var);
            }
        }
        #endregion

        /// <summary>
        /// This method take a collection as parameter.
        /// </summary>
        /// <param name="collection">"RLS_PowerBI_Model" collection</param>
        public void Add(RLS_PowerBI_ModelCollection collection)
        {
            // Add replaces rather than appends: existing items are cleared before the new
            // collection is copied in.
            this.Clear();
            foreach (RLS_PowerBI_Model var in collection)
            {
                base.Add(var);
            }
        }
    }
}
