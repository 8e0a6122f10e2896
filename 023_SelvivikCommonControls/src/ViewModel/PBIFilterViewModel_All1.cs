using Selvivik.CommonControls.Model.PowerBI;
using Selvivik.Entities;
using System.Collections.ObjectModel;

namespace Selvivik.CommonControls.ViewModel
{
    /// <summary>
    /// The Power BI filters window of one report, page or visual: the filters screen with the
    /// test case whose filters and filter table list it edits.
    /// </summary>
    public class PBIFilterViewModel_All1 : PBIFilterViewModel
    {
        public PBIFilterViewModel_All1(Collection<PowerBIFilter> filters, PBITestCaseBase testCase) : base(filters)
        {
            TestCase = testCase;
        }
    }
}
