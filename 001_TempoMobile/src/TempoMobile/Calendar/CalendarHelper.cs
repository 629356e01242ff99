using System;
using System.Collections.Generic;
using System.Linq;

namespace TempoMobile.Calendar
{
    public static class CalendarHelper
    {
        public static IEnumerable<DateTime> BuildMonth(int year, int month)
        {
            var dateMonth = new DateTime(year, month, 1);

            var datesMonth = new List<DateTime>();
            var previousMonth = dateMonth.AddMonths(-1);
            var nextMonth = dateMonth.AddMonths(1);

            //Dias del mes anterior
            var daysInPrevMonth = DateTime.DaysInMonth(previousMonth.Year, previousMonth.Month);
            //Dias del mes actual
            var daysInCurrentMonth = DateTime.DaysInMonth(dateMonth.Year, dateMonth.Month);

            var startDay = (int)System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            //obtengo el dia de la semana en que inicia el mes como numero
            int currentMonthStartDay = (int)dateMonth.DayOfWeek;

            //cuantos elementos del mes anterior debo de agregar al mes actual
            int daysOffset = currentMonthStartDay - startDay;
            if (daysOffset < 0)
                daysOffset = 7 + daysOffset;

            int prevMonthDayStart = daysInPrevMonth - daysOffset + 1;

            //agrego los días del mes anterior al mes actual
            for (int i = 1; i <= daysOffset; i++)
            {
                datesMonth.Add(new DateTime(previousMonth.Year, previousMonth.Month, prevMonthDayStart));
                prevMonthDayStart++;
            }

            //agrego los dias del mes actual
            for (int i = 1; i <= daysInCurrentMonth; i++)
            {
                datesMonth.Add(new DateTime(dateMonth.Year, dateMonth.Month, i));
            }

            int daysToAdd = datesMonth.Count % 7;
            int nextMonthDaysAdded = 0;

            if (daysToAdd != 0)
            {
                //continuo con los dias del mes siguiente
                int lastDayUntilCompleteLastWeek = 8 - daysToAdd;
                for (int i = 1; i < lastDayUntilCompleteLastWeek; i++)
                {
                    datesMonth.Add(new DateTime(nextMonth.Year, nextMonth.Month, i));
                }
                nextMonthDaysAdded = lastDayUntilCompleteLastWeek - 1;
            }


            if (datesMonth.Count < 42)
            {
                //Agrego dias extra para completar las 6 filas
                var daysToComplete = 42 - datesMonth.Count;
                for (int i = 0; i < daysToComplete; i++)
                {
                    datesMonth.Add(new DateTime(nextMonth.Year, nextMonth.Month, nextMonthDaysAdded + i + 1));
                }
            }

            return datesMonth;
        }
    }
}
