using System.Collections.ObjectModel;
using Selvivik.Data;

namespace Selvivik.CommonControls.ViewModel
{
    public partial class RunHistoryViewModel
    {
        /// <summary>
        /// The run-history appointments shown in the schedule view, the same collection the
        /// loading pieces fill.
        /// </summary>
        public ObservableCollection<RunHistoryAppointment> Schedule_Collection
        {
            get { return TreeModelData.Instance.RunHistoryData; }
        }
    }
}
