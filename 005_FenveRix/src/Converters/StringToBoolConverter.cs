/*
 * Yields true when the bound string is empty and false when it has text, so it flags missing
 * input; non-string values, including null, give null.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string))
            {
                return null;
            }

            return string.IsNullOrEmpty(((string)value));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
