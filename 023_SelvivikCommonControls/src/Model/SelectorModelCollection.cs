/*
 * Holds SelectorModel items in an observable list. Its constructors start the list empty, with one
 * model, or with copies of another collection's references. The Add overload appends another
 * collection's items one by one.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model
{
    public class SelectorModelCollection : ObservableCollection<SelectorModel>
    {
        public SelectorModelCollection()
        {

        }
        public SelectorModelCollection(SelectorModel model)
        {
            base.Add(model);
        }
        /// <summary>
        /// Copies references, not objects, so both collections share the same SelectorModel
        /// instances.
        /// </summary>
        public SelectorModelCollection(SelectorModelCollection collection)
        {
            foreach (SelectorModel model in collection)
            {
                base.Add(model);
            }
        }

        public void Add( SelectorModelCollection collection)
        {
            foreach (SelectorModel model in collection)
            {
                base.Add(model);
            }
        }
    }
}
