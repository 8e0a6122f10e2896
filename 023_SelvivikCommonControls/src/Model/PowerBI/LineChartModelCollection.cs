/*
 * An observable list of line-chart points that adds nothing to ObservableCollection.
 */
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public class LineChartModelCollection : ObservableCollection<LineChartModel>
    {

    }
}
