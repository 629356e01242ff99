/*
 * Builds a calendar day cell that, whenever its bound item is a DayDataModel, shows a white circle
 * for today or binds the circle colour to the item's HolidayColor.
 */
using FFImageLoading.Forms;
using TempoMobile.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayCell : ViewCell
    {
        public DayCell()
        {
            InitializeComponent();
            questionImage.Source = ImageSource.FromFile("questioncalendar.png");
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context, null included, leaves the circle untouched.
            if (BindingContext != null && BindingContext is DayDataModel)
            {
                if ((BindingContext as DayDataModel).IsToday)
                {
                    // Today gets a fixed white colour and no HolidayColor binding.
                    selectedDay.DayCircleIsVisible = true;
                    selectedDay.IndicatorColor = Color.White;
                }
                else
                    selectedDay.SetBinding(MonthDayCircle.IndicatorColorProperty, "HolidayColor");
            }
        }
    }
}
