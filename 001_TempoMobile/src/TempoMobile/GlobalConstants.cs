namespace TempoMobile
{
    public class GlobalConstants
    {
        //Se almacenan las claves de desarrollo en constantes diferentes a las de despliegue

        //AppCenter
        private const string ANDROID_KEY_DEBUG = "<android-debug-app-secret>";
        private const string IOS_KEY_DEBUG = "<ios-debug-app-secret>";
        private const string UWP_KEY_DEBUG = "<uwp-debug-app-secret>";

        //APPCENTER
        private const string ANDROID_KEY = "<android-app-secret>";
        private const string IOS_KEY = "<ios-app-secret>";
        private const string UWP_KEY = "<uwp-app-secret>";

        public static string GetKeyAppCenter()
        {
            string key = string.Empty;
#if DEBUG
                key = "android=" + ANDROID_KEY + ";ios=" + IOS_KEY + ";uwp=" + UWP_KEY;
#else
            key = "android=" + ANDROID_KEY + ";ios=" + IOS_KEY + ";uwp=" + UWP_KEY;
#endif
            return key;            
        }
    }
}
