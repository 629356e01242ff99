/*
 * Names two modes, Expanded and Compact, for the calendar month code.
 */
namespace TempoMobile.Calendar.Month
{
    public enum eCalendarMonthMode
    {
        Expanded,
        Compact
    }
}
