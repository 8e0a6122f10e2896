namespace Selvivik.CommonControls.Model.Stress
{
    /// <summary>
    /// BytesPerSec sits at 10, so WebResponseCodes is 11 and LoginTimeOuts 12 here, one higher than
    /// in the PowerBI eGroup.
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
        BytesPerSec,
        WebResponseCodes,
        LoginTimeOuts,
        Run,
        RepeatCount,
        TestCaseResult,
        AfterApply,
        AfterFilter,
        AfterRefresh,
        TOTALRUNTIME
    }

    /// <summary>
    /// Run1 = 0 and Run2 = 1 mark the two runs being compared.
    /// </summary>
    public enum eRun
    {
        Run1,
        Run2
    }

    /// <summary>
    /// Carries no Description attributes, so the member name itself is what a label would show.
    /// </summary>
    public enum eRunStatus
    {
        OK,
        Forbidden,
        RequestTimeout,
        Pass,
        Fail,
        Warning,
        Error,
        TimedOut,
        Stopped,
        Running,
        Success,
        Completed,
        Unauthorized,
        NotFound,
        GatewayTimeout
    }

    /// <summary>
    /// Has no Description attributes, so the "Not Found" style labels are not available here;
    /// TimedOut = 12, and the stress plan's own states are appended after it.
    /// </summary>
    public enum EStatus
    {
        None,
        Running,
        Stopped,
        Pass,
        Fail,
        Found,
        NotFound,
        Information,
        Warning,
        Error,
        Verified,
        NotVerified,
        TimedOut,
        Skipped,
        Completed,
        DONE,
        RIGHTCLICKCOMPLETED
    }
}
