using Selvivik.Common.Helper;

namespace Selvivik.TestPlans.BIDataCompare.ViewModel
{
    /// <summary>
    /// One line of a link file the target step imports: the URL's parameters and the report
    /// identity read from them (document id, SID type, report type, path).
    /// </summary>
    public class KVPair
    {
        public KeyValCollection kvCollection { get; set; }
        public string docId { get; set; }
        public string sid_type { get; set; }
        public string report_type { get; set; }
        public string r_path { get; set; }
    }
}
