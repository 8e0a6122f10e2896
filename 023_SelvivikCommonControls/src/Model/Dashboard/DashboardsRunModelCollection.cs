/*
 * An observable collection of run models that can be filled from an ordered sequence, any sequence
 * or another such collection; items go in one at a time, so each addition raises its own change
 * notification.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Selvivik.CommonControls.Model.Dashboard
{
    public class DashboardsRunModelCollection : ObservableCollection<DashboardsRunModel>
    {
        public DashboardsRunModelCollection()
        {

        }

        public DashboardsRunModelCollection(IOrderedEnumerable<DashboardsRunModel> orderedEnumerable)
        {
            foreach (DashboardsRunModel item in orderedEnumerable)
            {
                Add(item);
            }
        }
        public DashboardsRunModelCollection(IEnumerable<DashboardsRunModel> collection)
        {
            foreach (DashboardsRunModel item in collection)
            {
                Add(item);
            }
        }
        /// <summary>
        /// Appends the given collection's items after the existing ones, keeping their order.
        /// </summary>
        public void Add(DashboardsRunModelCollection collection)
        {
            foreach (DashboardsRunModel item in collection)
            {
                Add(item);
            }
        }
    }
}
