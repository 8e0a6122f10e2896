namespace Selvivik.Common
{
    /// <summary>
    /// Test plan types as stored in the repository's V_TESTPLAN_TYPE parameter (the member name is
    /// the stored value).
    /// </summary>
    public enum eTestPlan
    {
        powerbireporttp
    }
}
