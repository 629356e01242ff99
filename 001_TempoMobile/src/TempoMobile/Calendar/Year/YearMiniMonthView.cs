/*
 * A Xamarin.Forms view for one month: the constructor fixes the month from a date and precomputes
 * its days through CalendarHelper.BuildMonth, while event and holiday lists arrive through
 * bindable properties that XAML or code can bind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using TempoMobile.Core.Models.Calendar.Month;
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
	public class YearMiniMonthView : View
	{
		public static readonly BindableProperty EventsProperty =
			BindableProperty.Create(nameof(Events), typeof(IList<DayEventModel>), typeof(YearMiniMonthView));

		public static readonly BindableProperty HolidaysProperty =
			BindableProperty.Create(nameof(Holidays), typeof(IList<DateTime>), typeof(YearMiniMonthView));

		public DateTime Date { get; private set; }

		public IEnumerable<DateTime> Days { get; private set; }

		public IList<DayEventModel> Events
		{
			get => (IList<DayEventModel>) GetValue(EventsProperty);
			set => SetValue(EventsProperty, value);
		}

		public IList<DateTime> Holidays
		{
			get => (IList<DateTime>)GetValue(HolidaysProperty);
			set => SetValue(HolidaysProperty, value);
		}

		public YearMiniMonthView(DateTime date)
		{
			Date = date;
			// Only the year and month of the date are used here, and ToList keeps later
			// enumerations of Days from rerunning BuildMonth.
			Days = CalendarHelper.BuildMonth(Date.Year, Date.Month).ToList();

			MinimumHeightRequest = 100;
		}
	}
}
