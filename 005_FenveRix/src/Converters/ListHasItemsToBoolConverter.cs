/*
 * Reports whether a bound IList has at least one element, for example to show or hide content;
 * anything that is not an IList, including null, converts to null.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class ListHasItemsToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is IList))
            {
                return null;
            }

            return ((IList)value).Count > 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
