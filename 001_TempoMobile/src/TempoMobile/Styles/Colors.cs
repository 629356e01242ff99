/*
 * Static palette for the app: fixed colours plus getters that choose between a light and a dark
 * variant by reading Application.Current.RequestedTheme on every access. The dark branch is taken
 * only when the theme is neither Light nor Unspecified. Otherwise the base colour is returned
 * unchanged. Several colours also exist as hex string constants, but those strings are not derived
 * from the Color fields.
 */
using FenveRix.Extensions;
using Xamarin.Forms;

namespace TempoMobile.Styles {
    public static class Colors {
        private static readonly Color TMBlueColor = Color.FromHex ("22A3C9");
        /// <summary>
        /// Static initializers run in textual order, so these two fields must stay below
        /// TMBlueColor; moved above it, they would read its default value instead of the blue.
        /// </summary>
        private static readonly Color mainColor = TMBlueColor;
        private static readonly Color barBackgroundColor = TMBlueColor;

        public static readonly Color MainColorLighter = Color.FromHex("E8F5F9");

        public static readonly Color GrayTextColor = Color.FromHex ("#95a5a6");
        public static readonly Color White = new Color(255,255,255,1);
        public static readonly Color DarkTextWhite = new Color(255, 255, 255, 0.87);
        public static readonly Color DarkBlack = Color.FromHex("#121212");

        /// <summary>
        /// Lighten comes from FenveRix.Extensions, so inColor, outColor and UndefinedColor differ
        /// from the plain strings InHexColor, OutHexColor and UndefinedHexColor, which hold the
        /// base values before lightening.
        /// </summary>
        private static readonly Color inColor = Color.FromHex("#27ae60").Lighten(0.1);
        private static readonly Color outColor = Color.FromHex("#e74c3c").Lighten(0.1);
        public static readonly Color UndefinedColor = Color.FromHex("#7f8c8d").Lighten(0.1);
        private static readonly Color titleColor = Color.FromHex("#2c3e50");
        private static readonly Color titleColorDark = Color.FromHex("#10171e");

        public static readonly Color OrangeColor = Color.FromHex("#f39c12");

        public static readonly Color UndefinedColorLight = Color.FromHex("#ecf0f1");
        public static readonly Color LightGray = Color.FromHex("#f7f7f7");
        public static readonly Color iOSGrayColor = Color.FromHex("#efeff4");
        public static readonly Color iOSGrayColorDark = Color.FromHex("#272728");
        /// <summary>
        /// These strings duplicate the FromHex arguments by hand; changing one side of a pair does
        /// not update the other.
        /// </summary>
        public const string UndefinedHexColorLight = "#ecf0f1";
        public const string UndefinedHexColor = "#7f8c8d";
        public const string InHexColor = "#27ae60";
        public const string OutHexColor = "#e74c3c";
        public const string OrangeHexColor = "#f39c12";

        public static readonly Color HasIncidenceColor = Color.FromHex("#f1c40f"); // This is a yellow
        public static readonly Color HasTaskColor = Color.FromHex("#3498db"); // This is a blue

        public static readonly Color VacancesBagColor = Color.FromHex("#3498db"); // blue 
        public const string VacancesBagHexColor = "#3498db";

        public static readonly Color HoursBagColor = Color.FromHex("#f39c12"); // orange
        public const string HoursBagHexColor = "#f39c12";

        public static readonly Color PersonalIssuesBagColor = Color.FromHex("#9b59b6"); // purple
        public const string PersonalIssuesBagHexColor = "#9b59b6";

        public static readonly Color SpecialPermissionBagColor = Color.FromHex("#e74c3c"); // red
        public const string SpecialPermissionBagHexColor = "#e74c3c";

        public static readonly Color TeleworkingBagColor = Color.FromHex("#00000000");
        public const string TeleworkingBagHexColor = "#00000000";
		
		public static readonly Color FlexibleScheduleRequestColor = Color.FromHex("#e67e22"); // orange
		public const string FlexibleScheduleRequestHexColor = "#e67e22"; // orange
		
		public static readonly Color FlexibleScheduleReponseStateOkColor = Color.FromHex("#27ae60");
        public const string FlexibleScheduleReponseStateOkHexColor = "#27ae60";
		
		public static readonly Color FlexibleScheduleReponseStatePendingColor = Color.FromHex("#bdc3c7");
        public const string FlexibleScheduleReponseStatePendingHexColor = "#bdc3c7";
		
		public static readonly Color FlexibleScheduleReponseStateRejectedColor = Color.FromHex("#e74c3c");
        public const string FlexibleScheduleReponseStateRejectedHexColor = "#e74c3c";

        /// <summary>
        /// In the dark theme the hue of outColor is kept, while its saturation is replaced with 0.8
        /// and its luminosity with 0.35, giving a darker, muted colour. Unlike the Get methods
        /// below, this getter does not check Application.Current for null.
        /// </summary>
        public static Color OutColor {
            get {
                if (Application.Current.RequestedTheme != OSAppTheme.Light &&
                    Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                    return outColor.WithSaturation(0.8).WithLuminosity(0.35);
                }
                return outColor;
            }
        }
        /// <summary>
        /// Same dark-theme adjustment as OutColor, applied to the lightened inColor.
        /// </summary>
        public static Color InColor {
            get {
                if (Application.Current.RequestedTheme != OSAppTheme.Light &&
                    Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                    return inColor.WithSaturation(0.8).WithLuminosity(0.35);
                }

                return inColor;
            }
        }
        
        /// <summary>
        /// In the dark theme it starts from a separate dark base and only replaces its saturation
        /// with 0.1; the luminosity is left as it is.
        /// </summary>
        public static Color TitleColor {
            get {
                if (Application.Current.RequestedTheme != OSAppTheme.Light &&
                    Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                    return titleColorDark.WithSaturation(0.1);
                }
                return titleColor;
            }
        }

        /// <summary>
        /// When Application.Current is null, for example before the app object exists, the light
        /// colour is returned.
        /// </summary>
        public static Color GetBarBackgroundColor() {
            if (Application.Current != null &&
                Application.Current.RequestedTheme != OSAppTheme.Light &&
                Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                return barBackgroundColor.WithSaturation(0.8).WithLuminosity(0.35);
            }
            return barBackgroundColor;
        }

        /// <summary>
        /// The dark variant only lowers saturation to 0.8 and keeps luminosity, so it stays
        /// brighter than GetBarBackgroundColor's dark result.
        /// </summary>
        public static Color GetMainColor() {
            if (Application.Current != null &&
                Application.Current.RequestedTheme != OSAppTheme.Light &&
                Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                return mainColor.WithSaturation(0.8);
            }
            return mainColor;
        }

        /// <summary>
        /// Computed exactly like GetBarBackgroundColor but from mainColor; both fields hold
        /// TMBlueColor, so the two return equal colours until one base changes.
        /// </summary>
        public static Color HeaderGroupMarcajes() {
            if (Application.Current != null &&
                Application.Current.RequestedTheme != OSAppTheme.Light &&
                Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                return mainColor.WithSaturation(0.8).WithLuminosity(0.35);
            }
            return mainColor;
        }

        /// <summary>
        /// The dark theme uses a fixed hex value. The light theme calls GetMainColor, which returns
        /// mainColor there, and then darkens it with the Darker extension.
        /// </summary>
        public static Color BackgroundColorButtonLogin {
            get {
                if (Application.Current.RequestedTheme != OSAppTheme.Light &&
                    Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                    return Color.FromHex("2194b5");
                }
                else {
                    return GetMainColor().Darker();
                }
            }
        }

        /// <summary>
        /// Picks between the two iOS gray constants declared above, with no further adjustment.
        /// </summary>
        public static Color iOSGray {
            get {
                if (Application.Current.RequestedTheme != OSAppTheme.Light &&
                    Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                    return iOSGrayColorDark;
                }
                
                return iOSGrayColor;
            }
        }

        /// <summary>
        /// The light branch returns mainColor, not a black. In the dark theme DarkBlack gets
        /// saturation 0.5, keeping its hue and luminosity.
        /// </summary>
        public static Color GetLinkBackgroundColor() {
            if (Application.Current != null &&
                Application.Current.RequestedTheme != OSAppTheme.Light &&
                Application.Current.RequestedTheme != OSAppTheme.Unspecified) {
                return DarkBlack.WithSaturation(0.5);
            }

            return mainColor;
        }
    }
}
