/*
 * Relative date directions: InLast is 0 and the default, then InThis, InNext.
 */
namespace Selvivik.Entities
{
    public enum RelativeDateOperators
    {
        InLast,
        InThis,
        InNext
    }
}
