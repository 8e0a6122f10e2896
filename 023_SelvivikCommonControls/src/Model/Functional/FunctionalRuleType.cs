namespace Selvivik.CommonControls.Model.Functional
{
    /// <summary>
    /// The kind of a functional rule.
    /// </summary>
    public enum FunctionalRuleType
    {
        General,
        Assertion,
        List,
        Pdf,
        Image
    }
}
