/*
 * Basic filter modes: In is 0 and the default, then NotIn and All.
 */
namespace Selvivik.Entities
{
    public enum BasicFilterOperators
    {
        In,
        NotIn,
        All
    }
}
