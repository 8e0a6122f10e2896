/*
 * Joins filter conditions with And (0, the default) or Or (1).
 */
namespace Selvivik.Entities
{
    public enum AdvancedFilterLogicalOperators
    {
        And,
        Or
    }
}
