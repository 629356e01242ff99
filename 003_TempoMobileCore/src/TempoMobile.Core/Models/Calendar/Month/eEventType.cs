/*
 * Four calendar event kinds; FullDay is 0, the value of an unset field.
 */
namespace TempoMobile.Core.Models.Calendar.Month
{
    public enum eEventType
    {
        FullDay,
        HourRange,
        Horario,
        GrupoHorario
    }

}
