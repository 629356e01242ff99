using System.IO;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// Imagen circular con borde que se carga desde un Stream, o desde Placeholder si no lo hay.
    /// </summary>
    public class TMCircleImage : Image
    {
        public static readonly BindableProperty StreamProperty =
            BindableProperty.Create(nameof(Stream), typeof(Stream), typeof(TMCircleImage), null, propertyChanged: OnStreamChanged);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(TMCircleImage), Color.Transparent);

        public Stream Stream
        {
            get => (Stream)GetValue(StreamProperty);
            set => SetValue(StreamProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// BorderThickness is a plain property, not a BindableProperty, so it cannot be the target
        /// of a binding.
        /// </summary>
        public int BorderThickness { get; set; }

        public Aspect ImageAspect
        {
            get => Aspect;
            set => Aspect = value;
        }

        string _placeholder;
        public string Placeholder
        {
            get => _placeholder;
            set
            {
                _placeholder = value;
                // The placeholder is shown at once only while Stream is null. Otherwise it is used
                // when Stream later becomes null.
                if (Stream == null)
                    Source = value != null ? ImageSource.FromFile(value) : null;
            }
        }

        static void OnStreamChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var image = (TMCircleImage)bindable;
            var stream = (Stream)newValue;
            byte[] bytes = null;
            if (stream != null)
            {
                // The stream is read from its current position to the end and is not rewound or
                // disposed here. The bytes are kept so each load can open a fresh MemoryStream.
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    bytes = copy.ToArray();
                }
            }
            // With no stream, the image falls back to the Placeholder file, or to no source if
            // Placeholder is null.
            image.Source = bytes != null ? ImageSource.FromStream(() => new MemoryStream(bytes))
                : image.Placeholder != null ? ImageSource.FromFile(image.Placeholder) : null;
        }
    }
}
