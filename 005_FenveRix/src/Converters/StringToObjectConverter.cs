/*
 * Picks FalseValue for an empty string and TrueValue for a non-empty one, with null for non-string
 * input. ConvertBack returns true only for a string equal to TrueValue.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class StringToObjectConverter : IValueConverter
    {
        public object TrueValue { get; set; }

        public object FalseValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
            {
                return null;
            }

            // Whitespace such as " " counts as non-empty here and selects TrueValue.
            return string.IsNullOrEmpty(((string)value)) ? FalseValue : TrueValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var strValue = value as string;

            if (strValue == null)
            {
                return false;
            }
            return strValue.Equals(TrueValue);
        }
    }
}
