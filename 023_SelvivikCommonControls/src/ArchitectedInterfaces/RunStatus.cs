namespace Selvivik.ArchitectedInterfaces
{
    /// <summary>
    /// The state and outcome of a functional task, job or rule.
    /// </summary>
    public enum RunStatus
    {
        None,
        Undefined,
        NotStarted,
        Initialized,
        Waiting,
        Running,
        InProgress,
        Processed,
        Completed,
        Passed,
        PassedWithWarning,
        PassedWithPixelAndColorDiff,
        PartialPass,
        PartiallySucceeded,
        Warning,
        Failed,
        Error,
        Aborted,
        Killed,
        Skipped,
        NotExecuted,
        Incomplete,
        Success,
        Unsupported,
        NoData,
        DifferencesFound,
        NoDifferencesFound,
        DatapassedIssueFound,
        DatapassednoIssueFound,
        FILE_OR_LOCATION_NOT_VALID,
        NA,
        NO,
        YES,
        BUG,
        Missing,
        TOKEN_GENERATION_FAILED,
        QUEUED,
        Access_Denied,
        EXCEPTION,
        FailedAsWarning,
        Missing_Model,
        Initializing,
        TimedOut,
        Cancelled
    }
}
