/*
 * Holds one shared wrapper around the cross-platform geolocator, created lazily by Instance with a
 * requested accuracy of 100 meters. Dispose, guarded by the flag the constructor sets to true,
 * clears both the shared instance and the locator, so the next Instance read builds a fresh
 * wrapper from CrossGeolocator.Current.
 */
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;

namespace TempoMobile
{
    public class Geolocator
    {
        protected IGeolocator _locator;

        private static Geolocator _geoLocatorInstance;

        public IGeolocator Service => _locator;

        public static Geolocator Instance
        {
            get
            {
                if (_geoLocatorInstance == null)
                {
                    _geoLocatorInstance = new Geolocator();
                }
                return _geoLocatorInstance;
            }
        }

        private bool _interrumpirGeolozalizacionEnSegundoPlano;

        private Geolocator()
        {
            _locator = CrossGeolocator.Current;

            _locator.DesiredAccuracy = 100;

            _interrumpirGeolozalizacionEnSegundoPlano = true;
        }

        public void Dispose()
        {
            if (_interrumpirGeolozalizacionEnSegundoPlano)
            {
                _geoLocatorInstance = null;
                _locator = null;
            }
        }
    }
}
