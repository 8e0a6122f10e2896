/*
 * Lists thirteen operators for filter conditions, numbered 0 to 12 by position, with None as 0 and
 * so the default.
 */
namespace Selvivik.Entities
{
    public enum AdvancedFilterConditionOperators
    {
        None,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        Contains,
        DoesNotContain,
        StartsWith,
        DoesNotStartWith,
        Is,
        IsNot,
        IsBlank,
        IsNotBlank
    }
}
