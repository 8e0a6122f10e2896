/*
 * Builds an observable list of chart models that is always ordered newest first by Time, so views
 * bound to it see the latest items at the top.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class ChartModelCollection : ObservableCollection<ChartModel>
    {
        public ChartModelCollection()
        {

        }

        public ChartModelCollection(IOrderedEnumerable<ChartModel> enumerable)
        {
            // Any incoming order is replaced: items are re-sorted by Time descending, so a 09:00
            // item precedes an 08:00 one.
            foreach (ChartModel o in enumerable.OrderByDescending(o => o.Time))
            {
                base.Add(o);
            }
        }

        public ChartModelCollection(IEnumerable<ChartModel> enumerable)
        {
            foreach (ChartModel o in enumerable.OrderByDescending(o => o.Time))
            {
                base.Add(o);
            }
        }
    }
}
