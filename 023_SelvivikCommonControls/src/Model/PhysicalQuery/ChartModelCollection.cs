/*
 * Keeps chart points in an observable list ordered newest first by Time.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;


namespace Selvivik.CommonControls.Model.PhysicalQuery
{
    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        #region private fields
        #endregion
        #region constructors 
        public ChartModelCollection()
        {

        }
        /// <summary>
        /// The incoming order is ignored and the points are re-sorted by Time, newest first. Points
        /// with equal times keep their incoming relative order.
        /// </summary>
        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            IEnumerable<ChartModel> activitymodels = enumerable;
            foreach (ChartModel model in activitymodels.OrderByDescending(o => o.Time))
            {
                this.Add(model);
            }
        }
        #endregion
    }
}
