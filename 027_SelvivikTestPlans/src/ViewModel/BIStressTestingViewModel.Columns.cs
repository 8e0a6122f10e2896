/*
 * Builds the run-result grid columns by passing the run collection and include flag on to
 * RunHistoryViewModel.StressColumnCollection.
 */
using Selvivik.CommonControls.Model.Stress;
using Selvivik.CommonControls.ViewModel;
using System.Collections.ObjectModel;
using ColumnDefinition = Selvivik.Common.Controls.ColumnDefinition;

namespace Selvivik.TestPlans.ViewModel
{
    public partial class BIStressTestingViewModel
    {
        private ObservableCollection<ColumnDefinition> UpdateColumnCollection(StressRunResultCollection collection, bool include)
        {
            return RunHistoryViewModel.StressColumnCollection(collection, include);
        }
    }
}
