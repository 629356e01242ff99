/*
 * Code-behind for one day cell: SetDay stores a date and shows its day number or a blank, and
 * SetEventColor tints the cell's background.
 */
using System;
using TempoMobile.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YearDayCell : ContentView
    {
        private DateTime _date;
        public DateTime Date => _date;

        public YearDayCell()
        {
            InitializeComponent();
        }

        public void SetDay(DateTime date, bool show = true)
        {
            _date = date;
            // Hidden days keep their date in Date; only the label text is blanked.
            dayLabel.Text = show ? date.Day.ToString() : " ";
        }

        public void SetEventColor(Color color)
        {
            BackgroundColor = color;
        }
    }
}
