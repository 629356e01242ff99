/*
 * Holds a selected year and a static list of the years 1900 through 2100. The list is built on the
 * first read of All and then shared by every instance.
 */
using System.Collections.Generic;
using TempoMobile.Core.Models.Calendar.Common;

namespace TempoMobile.Calendar
{
    public class Year :  BaseCalendarModel
    {
        #region Fields
        private int _selectedYear;
        private static List<int> _allYears;
        #endregion
        public static List<int> All
        {
            get
            {
                if (_allYears == null)
                {
                    _allYears = new List<int>();
                    // Gives 201 years, because the exclusive bound 2101 leaves 2100 included.
                    for (int year = 1900; year < 2101; year++)
                    {
                        // Reads All again, which returns the list assigned just above rather than
                        // rebuilding it.
                        All.Add(year);
                    }
                }

                return _allYears;
            }
        }

        public int SelectedYear
        {
            get
            {
                return _selectedYear;
            }
            set
            {
                SetProperty(ref _selectedYear, value);
            }
        }
    }
}
