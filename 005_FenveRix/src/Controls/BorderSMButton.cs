/*
 * Draws a border on an SMButton by turning BorderWidth into uniform Padding and BorderColor into
 * BackgroundColor. The border is the background that shows in the padded band, and the change
 * callbacks keep both values in step.
 */
using System.Linq.Expressions;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    public class BorderSMButton : SMButton
    {
        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create<BorderSMButton, double>(
            p => p.BorderWidth, (default(double)), BindingMode.Default, propertyChanged: (bo, o, n) => OnBorderWidthChanged(bo, o, n));

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create<BorderSMButton, Color>(
            p => p.BorderColor, Color.Transparent, propertyChanged: (bo, o, n) => OnBorderColorChanged(bo, o, n));

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Both properties still hold their defaults here, so the button starts with zero padding
        /// and a transparent background. The callbacks run only when a later value differs from the
        /// current one.
        /// </summary>
        public BorderSMButton() : base()
        {
            Padding = (Thickness) BorderWidth;

            BackgroundColor = BorderColor;
        }

        private static void OnBorderColorChanged(BindableObject bindable, Color oldvalue, Color newvalue)
        {
            var btn = (BorderSMButton)bindable;

            btn.BackgroundColor = newvalue;
        }

        private static void OnBorderWidthChanged(BindableObject bindable, double oldvalue, double newvalue)
        {
            var btn = (BorderSMButton)bindable;

            // The double converts to an equal Thickness on all four sides; for example, 2 gives
            // 2,2,2,2.
            btn.Padding = (Thickness)newvalue;
        }
    }
}
