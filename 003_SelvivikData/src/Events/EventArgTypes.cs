namespace Selvivik.Data.Events
{
    /// <summary>
    /// The kind of a log-pane request (LogVisibilityEventArgs.Type).
    /// </summary>
    public enum ArgType
    {
    }

    /// <summary>
    /// The kind of a tree refresh (RefreshTreeEventArgs.Type).
    /// </summary>
    public enum TreeArgType
    {
    }
}
