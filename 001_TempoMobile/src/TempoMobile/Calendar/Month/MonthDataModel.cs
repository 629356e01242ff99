/*
 * Builds the cell list for a month grid: trailing days of the previous month to align day 1 with
 * the current culture's first day of week, every day of the month, then leading days of the next
 * month to complete the last row of seven. The constructor validates year and month, formats a
 * localized header and fills Days, which the Holidays setter walks to flag each day.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TempoMobile.Core;
using TempoMobile.Core.Models.Calendar.Common;

namespace TempoMobile.Calendar
{
    public class MonthDataModel : BaseCalendarModel
	{
        #region - Variable Globales -
        private int _year;
        private int _month;

        private string _monthHeader;
        private IEnumerable<DateTime> _holidays;
        #endregion
        #region - Properties -
        /// <summary>
        /// First day of the stored month at midnight, rebuilt on each read.
        /// </summary>
        public DateTime Date 
        {
            get
            {
                return new DateTime(_year, _month, 1).Date;
            }
        }

        public IEnumerable<DayDataModel> Days {get;set;}

        public IEnumerable<DateTime> Holidays
        {
            get { return _holidays; }
            set
            {
                SetProperty(ref _holidays, value);
                // Every day is re-evaluated on each assignment, so days absent from the new list,
                // or all days when it is null, get IsHoliday cleared.
                foreach (var item in Days)
                {
                    item.IsHoliday = Holidays != null && Holidays.Contains(item.Date);
                }
            }
        }

        public string MonthHeader 
        { 
            get 
            { 
                return _monthHeader; 
            }
            set
            {
                SetProperty(ref _monthHeader, value);
            }

        }
        #endregion

        public MonthDataModel(int year, int month)
        {
            _year = year;
            _month = month;

            // Runs before Date is read for the header, since Date builds a DateTime from these
            // fields.
            if (!IsValidDate())
            {
                throw new ArgumentOutOfRangeException("Invalid Year or Month value");
            }

            // The header uses the language from user settings, while the grid layout in Init
            // follows CultureInfo.CurrentCulture.
            CultureInfo cultureInfo = new CultureInfo(TMSettings.UsuarioSettings.IDIOMA);
            this.MonthHeader = Date.ToString("MMMM yyyy", cultureInfo);

            Init();
        }

        private void Init()
        {
            DateTime currentDate = new DateTime(this._year, this._month, 1);

            List<DayDataModel> result = new List<DayDataModel>();

            DateTime previousMonthDate = currentDate.AddMonths(-1);
            DateTime nextMonthDate = currentDate.AddMonths(1);

            int previousMonthLastDay = DateTime.DaysInMonth(previousMonthDate.Year, previousMonthDate.Month);
            int currentMonthLastDay = DateTime.DaysInMonth(currentDate.Year, currentDate.Month);

            int firstDayInWeek = (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            int currentMonthFirstDayInWeek = (int)currentDate.DayOfWeek;

            // Count of leading cells before day 1. Example: March 2024 starts on Friday (5); with
            // weeks starting Monday (1) the difference is 4, so February 26 to 29 are added.
            int dayDifference = currentMonthFirstDayInWeek - firstDayInWeek;
            // A month starting on Sunday (0) in a Monday-first culture gives -1, which wraps to 6
            // leading days.
            if (dayDifference < 0)
            {
                //Workaround when the first day in the current month is before the first day of the week
                dayDifference = 7 + dayDifference;
            }

            //Calculates the previous month's visible days
            int iniCount = previousMonthLastDay - dayDifference + 1;
            for (int i = 1; i <= dayDifference; i++)
            {
                result.Add(new DayDataModel(new DateTime(previousMonthDate.Year, previousMonthDate.Month, iniCount), true));
                iniCount++;
            }

            //Calculates the current month's visible days
            for (int i = 1; i <= currentMonthLastDay; i++)
            {
                var dayModel = new DayDataModel(new DateTime(currentDate.Year, currentDate.Month, i), false);
                result.Add(dayModel);
            }

            
            //Calculates the next month's visible days
            int missingDays = (result.Count % 7);
            // Example: Sunday-first March 2024 has 5 leading days plus 31, so 36 cells; 36 % 7 =
            // 1, and the loop adds April 1 to 6 to reach 42. A count already divisible by 7 gets
            // no extra days.
            if(missingDays != 0)
            {
                for (int i = 1; i < 8 - missingDays; i++)
                {
                    result.Add(new DayDataModel(new DateTime(nextMonthDate.Year, nextMonthDate.Month, i), true));

                }
            }
             
            this.Days = result; 
        }

        private bool IsValidDate()
        {
            if (_year < 1 | _year > 9999)
            {
                return false;
            }

            if (_month < 1 | _month > 12)
            {
                return false;
            }

            return true;
        }
    }
}
