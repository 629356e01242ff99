/*
 * Chooses one of three values by Device.RuntimePlatform; any platform other than iOS and Android
 * gets the third value.
 */
using Xamarin.Forms;

namespace FenveRix.Extensions
{
    public static class SMDeviceExtensions
    {
        public static T OnPlatform<T>(T iOS, T android, T windows)
        {
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    return iOS;
                case Device.Android:
                    return android;
                default:
                    return windows;
            }
        }
    }
}
