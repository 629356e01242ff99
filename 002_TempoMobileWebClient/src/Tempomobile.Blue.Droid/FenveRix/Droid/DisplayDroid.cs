using FenveRix.Interfaces;
using Xamarin.Essentials;

namespace FenveRix.Droid
{
    /// <summary>
    /// Valores en dp escalados por la densidad de la pantalla.
    /// </summary>
    public class DisplayDroid : IDisplay
    {
        public double ValueInDpi(double value)
        {
            return value * DeviceDisplay.MainDisplayInfo.Density;
        }
    }
}
