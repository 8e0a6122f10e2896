/*
 * An observable list of bar-chart entries that adds no members to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class BarChartModelCollection : ObservableCollection<BarChartModel>
    {

    }
}
