/*
 * A Picker subclass that adds nothing; its constructor only runs the base constructor.
 */
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
    public class YearPicker : Picker
	{
        public YearPicker()
		{ }
	}
}
