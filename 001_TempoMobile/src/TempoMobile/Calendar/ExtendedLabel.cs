/*
 * Gives a Xamarin.Forms Label a bindable LineHeight double that defaults to 2.0; no
 * property-changed callback is registered, so setting it triggers nothing in this class.
 */
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
    public class ExtendedLabel : Label
    {
        public static readonly BindableProperty LineHeightProperty =
           BindableProperty.Create (
               nameof(LineHeight), 
               typeof(double), 
               typeof(ExtendedLabel),
               defaultValue: 2.0, 
               propertyChanged: null);

        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }
    }
}
