/*
 * Supplies theme-aware colors and opacities plus Color arithmetic helpers. Most members read
 * Application.Current.RequestedTheme and take a dark variant only when the theme is neither Light
 * nor Unspecified, so an unspecified theme gets the light palette. A common dark variant lowers
 * saturation to 0.8 and luminosity to 0.35. The helpers shift hue, saturation or luminosity
 * through the Xamarin.Forms With* methods, and the brightness pair picks black or white text for a
 * background.
 */
using System;
using Xamarin.Forms;

namespace FenveRix.Extensions
{
    public static class ColorExtensions
    {
        public static readonly Color White = new Color(255, 255, 255, 1);

        /// <summary>
        /// White at alpha 0.87, the text color of the dark palette in several methods below.
        /// </summary>
        public static readonly Color WhiteTextDark = new Color(255, 255, 255, 0.87);

        public static readonly Color DarkBlack = Color.FromHex("#121212");

        /// <summary>
        /// Evaluated on every access, so it follows theme changes; like most members here it throws
        /// if Application.Current is null.
        /// </summary>
        public static Color RedColor
        {
            get
            {
                if (Application.Current.RequestedTheme != OSAppTheme.Light
                    && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
                {
                    return Color.Red.WithSaturation(0.8).WithLuminosity(0.35); ;
                }
                return Color.Red;
            }
        }

        public static Color GreenSwitchColor
        {
            get
            {
                if (Application.Current.RequestedTheme != OSAppTheme.Light
                    && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
                {
                    return Color.FromHex("3ACE5E").WithSaturation(0.8).WithLuminosity(0.35); ;
                }
                return Color.FromHex("3ACE5E");
            }
        }

        public static Color PlaceHolderTextLogin
        {
            get
            {
                if (Application.Current.RequestedTheme != OSAppTheme.Light
                    && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
                {
                    return Color.FromHex("7d8080");
                }
                return Color.Gray.Lighter();
            }
        }

        public static Color ThumbColorLogin
        {
            get
            {
                if (Application.Current.RequestedTheme != OSAppTheme.Light
                    && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
                {
                    return Color.Gray.Lighter();
                }
                return Color.White;
            }
        }

        /// <summary>
        /// Applies the dark adjustment to any color: pure red (saturation 1, luminosity 0.5)
        /// becomes saturation 0.8 and luminosity 0.35, while light themes get the color unchanged.
        /// </summary>
        public static Color StateColor(Color color)
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return color.WithSaturation(0.8).WithLuminosity(0.35); ;
            }
            return color;
        }

        /// <summary>
        /// Lighter and Darker move luminosity by a fixed 0.2, so a color at 0.5 becomes 0.7 or 0.3;
        /// Lighten and Darken take the step as an argument.
        /// </summary>
        public static Color Lighter(this Color color)
            => color.WithLuminosity(color.Luminosity + 0.2);

        public static Color Darker(this Color color)
            => color.WithLuminosity(color.Luminosity - 0.2);

        public static Color Lighten(this Color color, double amount)
            => color.WithLuminosity(color.Luminosity + amount);

        public static Color Darken(this Color color, double amaount)
            => color.WithLuminosity(color.Luminosity - amaount);

        /// <summary>
        /// Saturation follows the same pattern; Grayscale sets it to 0 and keeps hue and
        /// luminosity.
        /// </summary>
        public static Color Saturate(this Color color, double amount)
            => color.WithSaturation(color.Saturation + amount);

        public static Color Desaturate(this Color color, double amaount)
            => color.WithSaturation(color.Saturation - amaount);

        public static Color Grayscale(this Color color)
            => color.WithSaturation(0);

        /// <summary>
        /// Rotates the hue half a turn on a 0–359 scale: hue 0 becomes 180/359, about 0.501, and
        /// hue 0.75 (269.25) becomes 90.25/359, about 0.251. Saturation and luminosity are kept.
        /// </summary>
        public static Color Complement(this Color color)
        {
            var (h, s, l) = (color.Hue * 359, color.Saturation, color.Luminosity);
            var temp = (h + 180) % 359;
            return color.WithHue(temp / 359);
        }

        /// <summary>
        /// Mirrors each 0–1 channel on the 0–255 scale after truncation: a channel of 0.5 gives
        /// 127, so the result is 128. FromRgb yields an opaque color.
        /// </summary>
        public static Color Invert(this Color color)
        {
            var r = 255 - (int)(255 * color.R);
            var g = 255 - (int)(255 * color.G);
            var b = 255 - (int)(255 * color.B);

            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Weighted root-mean-square of the channels on a 0–255 scale with weights 0.299, 0.587 and
        /// 0.114: white gives 255, pure red about 139 and pure blue about 86.
        /// </summary>
        public static int PerceivedBrightness(this Color color)
           => (int)Math.Sqrt(color.R * 255 * color.R * 255 * 0.299 + color.G * 255 * color.G * 255 * 0.587 + color.B * 255 * color.B * 255 * 0.114);

        /// <summary>
        /// With the threshold of 130, pure blue (86) gets white text and pure red (139) gets black
        /// text.
        /// </summary>
        public static Color SuitableTextColorForBackground(this Color color) =>
          color.PerceivedBrightness() <= 130 ? Color.White : Color.Black;

        /// <summary>
        /// BackGroundColor and BackGroundColorMarcajes differ only in the dark color, DarkBlack
        /// here and pure black there.
        /// </summary>
        public static Color BackGroundColor()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.DarkBlack;
            }
            return White;
        }

        public static Color BackGroundColorMarcajes()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return Color.Black;
            }
            return White;
        }

        public static Color BackGroundColorGray()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.DarkBlack;
            }
            return Color.Gray.Lighten(0.9);
        }

        /// <summary>
        /// Unlike the other theme checks, this one tests Application.Current for null first, so
        /// before an application exists it returns the light bar color.
        /// </summary>
        public static Color GetBarBackgroundColor()
        {

            if (Application.Current != null
                && Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return Color.FromHex("22A3C9").WithSaturation(0.8).WithLuminosity(0.35);
            }
            return Color.FromHex("22A3C9");
        }

        public static Color TextColorGrayLigther()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark.Lighter();
            }
            return Color.Gray.Lighter();
        }

        public static Color SMEntryCellRendererTextColor(this Color color)
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark.Darker();
            }
            return Color.Gray.Darker();
        }

        public static Color SMEntryCellRendererTextColorField(this Color color)
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark;
            }
            return Color.Gray;
        }

        public static Color SMEntryCellRendererTextColorEdit(this Color color)
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark.Darker();
            }
            return Color.Gray.Darker();
        }

        public static Color TextColorGrayDarker()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark;
            }
            return Color.Gray.Darker();
        }

        public static Color TextColor()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return ColorExtensions.WhiteTextDark;
            }
            return Color.Black;
        }

        /// <summary>
        /// Delegates to RedColor so it gets the same theme switch.
        /// </summary>
        public static Color RedTextColor() => ColorExtensions.RedColor;

        public static Color WhiteTextColor()
        {
            if (Application.Current.RequestedTheme != OSAppTheme.Light
                && Application.Current.RequestedTheme != OSAppTheme.Unspecified)
            {
                return DarkBlack;
            }
            return Color.White;
        }

        /// <summary>
        /// These three return percentages on a 0–100 scale, not 0–1 fractions: 100 in light or
        /// unspecified themes, and 87, 60 or 38 in dark for the plain, Medium and Disabled
        /// variants.
        /// </summary>
        public static double Opacity()
        {
            return (Application.Current.RequestedTheme == OSAppTheme.Light
                    || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? 100 : 87;
        }

        public static double OpacityMedium()
        {
            return (Application.Current.RequestedTheme == OSAppTheme.Light
                    || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? 100 : 60;
        }

        public static double OpacityDisabled()
        {
            return (Application.Current.RequestedTheme == OSAppTheme.Light
                    || Application.Current.RequestedTheme == OSAppTheme.Unspecified) ? 100 : 38;
        }
    }
}
