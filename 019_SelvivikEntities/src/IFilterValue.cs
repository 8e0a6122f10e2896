/*
 * Contract for a filter value whose only state is a settable Selected flag.
 */
namespace Selvivik.Entities
{
    public interface IFilterValue
    {
        bool Selected { get; set; }
    }
}
