using Selvivik.CommonControls.Model.Stress;
using System.Collections.ObjectModel;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel
    {
        /// <summary>
        /// The stress result-grid columns of a run, as the run history shows them.
        /// </summary>
        public static ObservableCollection<ColumnDefinition> StressColumnCollection(StressRunResultCollection collection, bool include)
        {
            return new RunHistoryViewModel().UpdateColumnCollection(collection, include);
        }
    }
}
