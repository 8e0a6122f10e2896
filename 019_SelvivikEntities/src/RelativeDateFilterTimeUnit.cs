/*
 * Time units numbered 0 to 8; Minutes (7) and Hours (8) come after the year units, so value order
 * isn't size order.
 */
namespace Selvivik.Entities
{
    public enum RelativeDateFilterTimeUnit
    {
        Days,
        Weeks,
        CalendarWeeks,
        Months,
        CalendarMonths,
        Years,
        CalendarYears,
        Minutes,
        Hours
    }
}
