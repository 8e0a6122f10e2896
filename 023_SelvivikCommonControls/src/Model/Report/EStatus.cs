using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.Report
{
    /// <summary>
    /// Same members and order as the PowerBI status list up to Queued and Aborted, so both give
    /// the same number for each of those outcomes; the members after them are the report plan's own.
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
        [Description("Skip")]
        Skip,
        [Description("Not Run")]
        NotRun,
        [Description("Normal")]
        Normal,
        [Description("TOREBUILD")]
        TOREBUILD,
        [Description("TOBUILD")]
        TOBUILD,
        [Description("Cancelled")]
        Cancelled,
        [Description("Completed")]
        Completed,
        [Description("DISABLED")]
        DISABLED,
        [Description("INITIATED")]
        INITIATED,
        [Description("Waiting")]
        Waiting
    }
}
