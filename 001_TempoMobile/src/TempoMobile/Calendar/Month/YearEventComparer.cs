/*
 * Defines a sort order for DayEventModel values, where a negative result places x before y in an
 * ascending sort. Hour-range events sort ahead of full-day events. Full-day events with different
 * EventConceptCI are ranked by their Priority fields, and hour-range events by their start minute
 * and then their end minute.
 */
using System;
using System.Collections.Generic;
using TempoMobile.Core.Models.Calendar.Month;

namespace TempoMobile.Calendar.Month
{
    public class YearEventComparer : IComparer<DayEventModel>
    {
        public int Compare(DayEventModel x, DayEventModel y)
        {
            // These two checks make any hour-range event precede a full-day one, whichever
            // argument it arrives in.
            if (x.Type == eEventType.FullDay && y.Type == eEventType.HourRange)
                return 1;

            if(x.Type == eEventType.HourRange && y.Type == eEventType.FullDay)
                return -1;

            // Full-day events that share EventConceptCI count as equal, so their priority fields
            // are never consulted.
            if (x.Type == eEventType.FullDay && x.EventConceptCI == y.EventConceptCI)
                return 0;

            // Higher PrioridadAnotacion sorts first, then higher PrioridadConcepto, then the later
            // FechaInicio; only FechaFin is reversed, putting the earlier end first.
            if (x.Type == eEventType.FullDay && x.EventConceptCI != y.EventConceptCI)
            {
                // Comparar por prioridad anotacion
                if (x.Priority.PrioridadAnotacion != y.Priority.PrioridadAnotacion)
                    if (x.Priority.PrioridadAnotacion > y.Priority.PrioridadAnotacion)
                        return -1;
                    else
                        return 1;

                // Comparar por prioridad concepto
                if (x.Priority.PrioridadConcepto != y.Priority.PrioridadConcepto)
                    if (x.Priority.PrioridadConcepto > y.Priority.PrioridadConcepto)
                        return -1;
                    else
                        return 1;

                // Comparar por fecha de inicio
                if (x.Priority.FechaInicio != y.Priority.FechaInicio)
                    if (x.Priority.FechaInicio > y.Priority.FechaInicio)
                        return -1;
                    else
                        return 1;

                // Comparar por fecha de fin
                if (x.Priority.FechaFin != y.Priority.FechaFin)
                    if (x.Priority.FechaFin > y.Priority.FechaFin)
                        return 1;
                    else
                        return -1;

                return 0;
            }

            if (x.Type == eEventType.HourRange)
            {
                // Comparar por horario (hora)
                int total_minutes_x = x.InitialHour + x.OffsetInicio * 24 * 60;
                int total_minutes_y = y.InitialHour + y.OffsetInicio * 24 * 60;
                if (total_minutes_x == total_minutes_y)
                {
                    // Si la hora es la misma comparar la hora de fin
                    int total_minutes_end_x = x.FinalHour + x.OffsetFin * 24 * 60;
                    int total_minutes_end_y = y.FinalHour + y.OffsetFin * 24 * 60;
                    return total_minutes_end_x.CompareTo(total_minutes_end_y);
                }
                    
                return total_minutes_x.CompareTo(total_minutes_y);
            }
               
            // Pairs matched by none of the branches above are reported as equal.
            return 0;

        }
    }
}
