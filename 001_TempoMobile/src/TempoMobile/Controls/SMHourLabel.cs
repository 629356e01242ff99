/*
 * A label centered in both directions whose FontFamily follows a FontThickness setting and the
 * running platform. Each assignment to FontThickness stores the value and immediately recomputes
 * FontFamily. The constructor does the same for the enum's default value, so a FontFamily set
 * directly is overwritten on the next FontThickness assignment.
 */
using TempoMobile.Enumerations;
using TempoMobile.Helpers;
using Xamarin.Forms;

namespace TempoMobile.Controls
{
    public class SMHoursLabel : Label
    {
        /// <summary>
        /// The backing field is changed only through FontThickness, so every change also recomputes
        /// the font.
        /// </summary>
        private eFontThickness _fontThickNess;

        public SMHoursLabel()
        {
            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;

            // Applies the font for the enum's default thickness before any setter call happens.
            SetFontThickness();
        }

        public eFontThickness FontThickness
        {
            get { return _fontThickNess; }
            set
            {
                _fontThickNess = value;
                SetFontThickness();
            }
        }

        private void SetFontThickness()
        {
            // A thickness other than the three handled, or a platform other than iOS, Android and
            // UWP, leaves FontFamily unchanged.
            switch (FontThickness)
            {
                case eFontThickness.UltraLight:
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            FontFamily = "HelveticaNeue-UltraLight";
                            break;

                        case Device.Android:
                            // Android maps both UltraLight and Light to Roboto-Light, and UWP maps
                            // both to Segoe WP Light, so the two thicknesses look the same on
                            // those platforms.
                            FontFamily = "Roboto-Light";
                            break;

                        case Device.UWP:
                            FontFamily = "Segoe WP Light";
                            break;
                    }
                    break;

                case eFontThickness.Light:
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            FontFamily = "HelveticaNeue-Light";
                            break;

                        case Device.Android:
                            FontFamily = "Roboto-Light";
                            break;

                        case Device.UWP:
                            FontFamily = "Segoe WP Light";
                            break;
                    }
                    break;

                case eFontThickness.Normal:
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                            FontFamily = "HelveticaNeue";
                            break;

                        case Device.Android:
                            FontFamily = "sans-serif";
                            break;

                        case Device.UWP:
                            FontFamily = "Segoe WP";
                            break;
                    }
                    break;
            }
        }
    }
}
