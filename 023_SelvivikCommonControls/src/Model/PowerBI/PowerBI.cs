/*
 * Two enums for PowerBI runs, both numbered implicitly from 0 in declared order. eGroup names the
 * metric and result categories and has plain names only. PBIEStatus holds outcome values that
 * carry Description display text.
 */
using System.ComponentModel;
using Selvivik.CommonControls.Model;

namespace Selvivik.CommonControls.Model.PowerBI
{
    /// <summary>
    /// Without Description attributes, the member name is the only text. Values run from 0
    /// (AverageRuntime) to 18 (HTTPStatus).
    /// </summary>
    public enum eGroup
    {
        AverageRuntime,
        TotalTimeouts,
        MinimumRuntime,
        MaximumRuntime,
        AvgInitialResponseTime,
        Message,
        RunCount,
        TotalRuns,
        NumberOfFailures,
        WebResponseDetails,
        /// <summary>
        /// WebResponseCodes is 10 here but 11 in the Stress eGroup, which inserts BytesPerSec
        /// before it, so stored numbers do not carry across the two.
        /// </summary>
        WebResponseCodes,
        LoginTimeOuts,
        EXECUTION_CHANGES,
        TIMED_OUT_WAITING_TO_FINISH,
        NOT_EXECUTED,
        TotalTimeInMs,
        ContentPageCount,
        LogTestResult,
        HTTPStatus
    }

    public enum PBIEStatus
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
        /// <summary>
        /// Queued is 16 and Aborted 17, matching the Report and Security status lists.
        /// </summary>
        [Description("Queued")]
        Queued,
        [Description("Aborted")]
        Aborted
    }
}
