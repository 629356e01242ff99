/*
 * Frame with a bindable Stroke color, transparent by default, and a plain, non-bindable
 * StrokeThickness; this class only stores these values and does not draw them.
 */
using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class RoundedFrame : Frame
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(RoundedFrame), Color.Transparent);

        public Color Stroke
        {
            get => (Color)GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public int StrokeThickness { get; set; }
    }
}
