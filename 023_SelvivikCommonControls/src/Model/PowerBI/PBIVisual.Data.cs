using System.Collections.ObjectModel;
using System.Data;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIVisual : PBITestCaseBase
    {
        /// <summary>The visual's benchmark data read into a table.</summary>
        public DataTable visualData { get; set; }
        /// <summary>How many filters the visual has, capped at the filter value limit.</summary>
        public int Filters_Count { get; set; }
        public ObservableCollection<PBIFilter> Filters_Collection { get; set; }
    }
}
