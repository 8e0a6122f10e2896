using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.Security
{
    /// <summary>
    /// Queued and Aborted are 16 and 17 as in the Report status; the members after them are the
    /// security plan's own: an account not yet run, the run states shown in the grid, a benchmark
    /// compare (INIT passes, MODIFIED fails), the data load of a run (STARTED, ENDED) and an
    /// account picked for benchmarking (SELECTED).
    /// </summary>
    public enum EStatus
    {
        [Description("None")]
        None,
        [Description("Running")]
        Running,
        [Description("Stopped")]
        Stopped,
        [Description("Pass")]
        Pass,
        [Description("Fail")]
        Fail,
        [Description("Found")]
        Found,
        [Description("Not Found")]
        NotFound,
        [Description("Information")]
        Information,
        [Description("Warning")]
        Warning,
        [Description("Error")]
        Error,
        [Description("Verified")]
        Verified,
        [Description("Not Verified")]
        NotVerified,
        [Description("Timed Out")]
        TimedOut,
        [Description("Differences Found")]
        Differences_Found,
        [Description("No Differences")]
        No_Differences,
        [Description("Success")]
        Success,
        [Description("Queued")]
        Queued,
        [Description("Aborted")]
        Aborted,
        [Description("Not Run")]
        NotRun,
        [Description("Ready")]
        Ready,
        [Description("Completing")]
        Completing,
        [Description("Scheduled")]
        Scheduled,
        [Description("Init")]
        INIT,
        [Description("Modified")]
        MODIFIED,
        [Description("Started")]
        STARTED,
        [Description("Ended")]
        ENDED,
        [Description("Selected")]
        SELECTED
    }
}
