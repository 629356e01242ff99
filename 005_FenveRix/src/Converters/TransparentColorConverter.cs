/*
 * Scales the alpha of a bound Color by a factor passed as the converter parameter, so one color
 * can be reused at several transparencies.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class TransparentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The invariant culture makes "0.5" mean one half on every device; an opaque color
            // with parameter "0.5" comes out at alpha 0.5.
            var value_parameter = System.Convert.ToDouble(
                parameter,
                CultureInfo.InvariantCulture
            );
            return ((Color)value).MultiplyAlpha(value_parameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
