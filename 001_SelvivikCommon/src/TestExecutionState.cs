namespace Selvivik.Common
{
    /// <summary>
    /// Where a queued test run stands: waiting to run, running, done, or stopped by the user.
    /// </summary>
    public enum TestExecutionState
    {
        Ready,
        Running,
        Completed,
        Aborted
    }
}
