/*
 * Holds one report run for display: the run, its duration, its settings and the page path, all set
 * only in the constructor. Title, Status and Message are read from Run on every access, so they
 * reflect later changes to that run.
 */
using Selvivik.CommonControls.Model.PowerBI;

namespace Selvivik.TestPlans.PowerBIRTP.ViewModel
{
    /// <summary>The view model of PowerBIReportPagesView: a report run and the page its step wrote.</summary>
    public class PBIReportPagesViewModel
    {
        public PBIReportPagesViewModel(object browserView, PBITestCaseBaseRunModel run, double duration, PBISettings settings)
        {
            // A browserView that is not a string leaves PagePath null.
            PagePath = browserView as string;
            Run = run;
            Duration = duration;
            Settings = settings;
        }

        public string PagePath { get; private set; }
        public PBITestCaseBaseRunModel Run { get; private set; }
        public double Duration { get; private set; }
        public PBISettings Settings { get; private set; }
        public string Title { get { return Run.Name; } }
        public string Status { get { return Run.final_runStatus.ToString(); } }
        public string Message { get { return Run.Message; } }
    }
}
