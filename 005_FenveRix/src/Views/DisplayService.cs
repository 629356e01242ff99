using Xamarin.Essentials;

namespace FenveRix.Views
{
    public static class DisplayService
    {
        /// <summary>
        /// Alto de la pantalla en unidades independientes del dispositivo.
        /// </summary>
        public static double Height => DeviceDisplay.MainDisplayInfo.Height / DeviceDisplay.MainDisplayInfo.Density;
    }
}
