using Android.Content;
using Plugin.CurrentActivity;

namespace FenveRix.SharedUtils
{
    public static class Utils
    {
        /// <summary>
        /// La actividad en curso (la registrada en MainActivity).
        /// </summary>
        public static Context GetActivityContext()
        {
            return CrossCurrentActivity.Current.Activity;
        }
    }
}
