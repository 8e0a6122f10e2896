using System.Collections.ObjectModel;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model
{
    /// <summary>
    /// What a test case found on its object: the worksheets it holds and the rows it loaded.
    /// </summary>
    public class TestCaseProperties
    {
        public ObservableCollection<VizObject> WorksheetsList { get; set; } = new ObservableCollection<VizObject>();
        public int RowsLoaded { get; set; }
    }
}
