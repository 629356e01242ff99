/*
 * Display modes a time picker can use, including a date mode.
 */
namespace FenveRix.Controls
{
    public enum TimePickerMode
    {
        Time24,
        Clock,
        LinearHorizontal,
        Date
    }
}
