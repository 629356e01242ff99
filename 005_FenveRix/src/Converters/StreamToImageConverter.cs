/*
 * Turns a bound Stream into an ImageSource by copying its bytes once into an array, so the image
 * can be loaded again from fresh streams.
 */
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
            if (fileStream == null)
                return ImageSource.FromStream(() => fileStream);
            byte[] bytes;
            using (var buffer = new MemoryStream())
            {
                // CopyTo reads from the stream's current position to its end.
                fileStream.CopyTo(buffer);
                bytes = buffer.ToArray();
            }
            // Each load gets a new MemoryStream over the same bytes, so no load depends on the
            // bound stream's position.
            return ImageSource.FromStream(() => new MemoryStream(bytes));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
