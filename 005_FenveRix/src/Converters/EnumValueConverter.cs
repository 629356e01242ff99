/*
 * Turns a boxed enum value into the string that the StringValueOf extension yields for it, for
 * display in bindings; converting back is not supported.
 */
using System;
using System.Globalization;
using TempoMobile.WebClient.PCL.Extensions;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class EnumValueConverter<TEnum> : IValueConverter
        where TEnum : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if value is null or is not a boxed TEnum.
            var enumValue = (TEnum)value;
            return enumValue.StringValueOf<TEnum>();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
