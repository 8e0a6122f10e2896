namespace Selvivik.Common.Events
{
    /// <summary>What an ExplorerEventArgs asks the explorer to do with its items.</summary>
    public enum ExplorerOperation
    {
        Single,
        Set,
        AddRange,
        Refresh,
        Report,
        SetCanExecute,
        TestPlanRan
    }
}
