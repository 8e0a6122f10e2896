/*
 * Gathers history entries into an observable list that raises one change event for each added
 * item.
 */
using System.Collections.ObjectModel;
using System.Linq;


namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class PhysicalQueryHistoryModelCollection : ObservableCollection<PhysicalQueryHistoryModel>
    {
        #region private fields
        IOrderedEnumerable<PhysicalQueryHistoryModel> orderedEnumerable;
        #endregion
        #region constructors 
        public PhysicalQueryHistoryModelCollection()
        {

        }
        public PhysicalQueryHistoryModelCollection(PhysicalQueryHistoryModel model)
        {
            this.Add(model);
        }

        /// <summary>
        /// Unlike ChartModelCollection, this constructor keeps the order the caller sorted by and
        /// does not re-sort.
        /// </summary>
        public PhysicalQueryHistoryModelCollection(IOrderedEnumerable<PhysicalQueryHistoryModel> collection)
        {
            foreach (PhysicalQueryHistoryModel m in collection)
            {
                this.Add(m);
            }
        }

        /// <summary>
        /// Appends each entry of another collection one at a time, so listeners see one Add event
        /// per item. Passing null throws as soon as the loop starts.
        /// </summary>
        public void Add(PhysicalQueryHistoryModelCollection collection)
        {
            foreach (PhysicalQueryHistoryModel m in collection)
            {
                this.Add(m);
            }
        }
        #endregion
    }
}
