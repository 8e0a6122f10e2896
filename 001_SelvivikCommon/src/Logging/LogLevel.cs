namespace Selvivik.Common.Logging
{
    /// <summary>
    /// Severity of a log line, lowest first; a line is written when its level is at or above
    /// Logger4Net.Threshold.
    /// </summary>
    public enum LogLevel
    {
        Trace,
        Verbose,
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
