using System.Threading.Tasks;
using Selvivik.Entities;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Runs the validation pass of a Power BI report (its load with filters, and bookmark capture
    /// when asked) for the runs that hand it over.
    /// </summary>
    public class PBIReport_Helper
    {
        private static readonly PBIReport_Helper instance = new PBIReport_Helper();

        public static PBIReport_Helper Get_Instance()
        {
            return instance;
        }

        /// <summary>
        /// Loads the report (or the named page) through its mandatory steps in the browser its
        /// connection selects; true when it loaded. The connection is the report's own.
        /// </summary>
        public Task<bool> Perform_Validation(bool isRun, bool GetFilters, string pagename, PBIReport report, BIModel connection, bool IsPBIStress, bool CaptureBookmarks, bool CaptureBookmarksWindow)
        {
            return report.Execute_Mandatory_Steps(isRun, GetFilters, false, string.Empty, pagename, IsPBIStress, CaptureBookmarks, CaptureBookmarksWindow);
        }
    }
}
