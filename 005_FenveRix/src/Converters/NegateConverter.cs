/*
 * Inverts a bound bool for bindings that need the opposite of a flag; a null or non-bool value
 * converts to false rather than to null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class NegateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
            {
                return false;
            }

            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
