using System.Threading.Tasks;

namespace Selvivik.CommonControls.Model.PowerBI
{
    public partial class PBIReport
    {
        /// <summary>
        /// Captures the bookmark of a single visual (report, page and visual) with Capture_Report, or
        /// of a whole report with Execute_Visual over its pages. With captureWindow the browser under
        /// the report's UniqueKey is used.
        /// </summary>
        public Task CaptureBookMark_New(bool captureWindow, bool isVisual)
        {
            return isVisual ? Capture_Report(captureWindow) : Execute_Visual(captureWindow);
        }

        /// <summary>Captures the report's bookmark (Bookmark_status, BookmarkData).</summary>
        public void CaptureBookmark()
        {
            Generate_Bookmarks().GetAwaiter().GetResult();
        }

        /// <summary>Benchmarks the report again in the browser handed in (or its own).</summary>
        public Task Benchmark_New(Selvivik.Controls.EdgeBrowser.Views.EdgeBrowserControl browserControl)
        {
            return Benchmark(false, false, false, browserControl);
        }
    }
}
