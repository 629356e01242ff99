using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace FenveRix.Converters
{
    public class StreamToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileStream = (Stream)value;
            return ImageSource.FromStream(() => fileStream);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
