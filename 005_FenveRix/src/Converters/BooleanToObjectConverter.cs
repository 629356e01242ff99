/*
 * Maps a bool binding value to one of two configurable objects, TrueValue or FalseValue, and gives
 * null for any non-bool input. ConvertBack returns true only when the incoming string equals
 * TrueValue.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class BooleanToObjectConverter : IValueConverter
    {
        public object TrueValue { get; set; }

        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool))
            {
                return null;
            }

            return ((bool)value) ? TrueValue : FalseValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strValue = value as string;

            if (strValue == null)
            {
                return false;
            }
            // String equality applies here, so this is true only when TrueValue is itself a string
            // with exactly the same text.
            return strValue.Equals(TrueValue);
        }
    }
}
