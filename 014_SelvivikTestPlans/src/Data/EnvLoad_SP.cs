namespace Selvivik.TestPlans.Data
{
    /// <summary>
    /// Stored procedures of the cross-environment Power BI loads; the member name is the procedure name.
    /// </summary>
    public enum EnvLoad_SP
    {
        GET_TESTCASES,
        GET_PBI_PAGES,
        GET_PBI_VISUALS,
        INSERT_PBI_VISUALS,
        UPDATE_PBI_VISUALS,
        GET_PBI_BOOKMARKS
    }
}
