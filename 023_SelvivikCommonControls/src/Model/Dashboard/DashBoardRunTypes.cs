namespace Selvivik.CommonControls.Model.Dashboard
{
    /// <summary>
    /// What a dashboard test case benchmarks and runs: by default the dashboard and its prompts,
    /// or only one of the two.
    /// </summary>
    public enum DashBoardRunTypes
    {
        Default,
        OnlyDashboard,
        OnlyPrompts,
        Manual
    }
}
