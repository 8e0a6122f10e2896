namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// How a list rule compares a list read from a report with the expected list.
    /// </summary>
    public enum ListRuleCondition
    {
        AreSame,
        IncludeOnly,
        ExcludesOnly,
        Overlap,
        Added,
        Missing,
        Altered,
        NewInList,
        MissingInList
    }
}
