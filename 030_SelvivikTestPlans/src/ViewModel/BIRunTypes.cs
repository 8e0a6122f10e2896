namespace Selvivik.TestPlans.ViewModel
{
    /// <summary>
    /// The steps of a dashboard plan, by the Id of their progress item.
    /// </summary>
    public enum BIRunTypes
    {
        BasicSettings = 1,
        DashboardSetting = 2
    }
}
