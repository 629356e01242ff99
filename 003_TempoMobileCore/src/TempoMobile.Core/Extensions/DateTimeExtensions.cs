/*
 * Calendar helpers: the start and end of the year containing a date, and the start of the week
 * containing a date. The week start uses a culture's FirstDayOfWeek, with the current culture as
 * the default.
 */
using System;
using System.Globalization;

namespace TempoMobile.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime InicioDeAnyo(this DateTime date)
        {
            return new DateTime(date.Year, 1, 1);
        }

        public static DateTime FinalDeAnyo(this DateTime date)
        {
            // Midnight after the last day of the year, minus one millisecond, gives that last day
            // at 23:59:59.999.
            var endOfYear = new DateTime(date.Year, 12, 31);
            endOfYear = endOfYear.AddDays(1);
            return endOfYear.AddMilliseconds(-1);
        }

        public static bool IsFirstDayOfWeek(DateTime dayInWeek)
        {
            var defaultCultureInfo = CultureInfo.CurrentCulture;
            return GetFirstDayOfWeek(dayInWeek, defaultCultureInfo) == dayInWeek;
        }

        public static DateTime GetFirstDayOfWeek(DateTime dayInWeek)
        {
            var defaultCultureInfo = CultureInfo.CurrentCulture;
            return GetFirstDayOfWeek(dayInWeek, defaultCultureInfo);
        }

        public static DateTime GetFirstDayOfWeek(DateTime dayInWeek, CultureInfo cultureInfo)
        {
            var firstDayOfWeek = cultureInfo.DateTimeFormat.FirstDayOfWeek;
            var firstDayInWeek = dayInWeek.Date;
            // Steps back one day at a time from the date's midnight, so it takes at most six
            // steps. With Monday as the first day, a Thursday walks back three days.
            while (firstDayInWeek.DayOfWeek != firstDayOfWeek)
                firstDayInWeek = firstDayInWeek.AddDays(-1);

            return firstDayInWeek;
        }
    }
}
