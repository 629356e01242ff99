/*
 * Turns a bound Color into a lighter one for bindings, taking the amount from the converter
 * parameter and picking the final form by the app's requested theme.
 */
using System;
using System.Globalization;
using FenveRix.Extensions;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class LightenColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parsing with the invariant culture lets a parameter like "0.2" be read the same way
            // on comma-decimal locales.
            var amount = System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            var color = (Color)value;
            return Application.Current.RequestedTheme == OSAppTheme.Light
                || Application.Current.RequestedTheme == OSAppTheme.Unspecified ?
                color.Lighten(amount) :
                color.Lighten(amount).WithSaturation(0.4);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
