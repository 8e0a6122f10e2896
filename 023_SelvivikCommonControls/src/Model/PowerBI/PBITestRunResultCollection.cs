/*
 * Wraps PBITestRunResult items in an observable collection that can start empty, from a single
 * result, or from any sequence in its order.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class PBITestRunResultCollection : ObservableCollection<PBITestRunResult>
    {
        public PBITestRunResultCollection()
        {

        }
        public PBITestRunResultCollection(PBITestRunResult model)
        {
            base.Add(model);
        }
        /// <summary>
        /// Appends another collection's items after the existing ones, one at a time, so each
        /// addition raises its own change notification.
        /// </summary>
        public void Add(PBITestRunResultCollection collection)
        {
            foreach (var model in collection)
            {
                base.Add(model);
            }
        }

        public PBITestRunResultCollection(System.Collections.Generic.IEnumerable<PBITestRunResult> collection)
        {
            foreach (var model in collection)
            {
                base.Add(model);
            }
        }
    }
}
