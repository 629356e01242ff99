/*
 * Computes the great-circle distance between two coordinates with the spherical law of cosines. It
 * returns statute miles unless unit is 'K' or 'N'.
 */
using System;
using Xamarin.Forms.Maps;

namespace FenveRix.Extensions
{
    public static class MapExtensions
    {
        public static double CalculateDistance(this Map map, double lat1, double lon1, double lat2, double lon2, char unit)
        {
            if ((lat1 == lat2) && (lon1 == lon2))
            {
                return 0;
            }

            var theta = lon1 - lon2;
            var dist = Math.Sin(Deg2Rad(lat1)) * Math.Sin(Deg2Rad(lat2)) + Math.Cos(Deg2Rad(lat1)) * Math.Cos(Deg2Rad(lat2)) * Math.Cos(Deg2Rad(theta));
            // Clamping keeps rounding error from pushing the cosine outside Acos's domain, which
            // would yield NaN.
            dist = Math.Acos(Math.Min(1.0, Math.Max(-1.0, dist)));
            dist = Rad2Deg(dist);
            // Degrees times 60 nautical miles times 1.1515 gives statute miles. One degree of
            // latitude gives 69.09 miles, or about 111.19 km with 'K'.
            dist = dist * 60 * 1.1515;
            if (unit == 'K')
            {
                //Kilometers
                dist *= 1.609344;
            }
            else if (unit == 'N')
            {
                // Nautical Miles 
                dist *= 0.8684;
            }
            return dist;
        }

        private static double Deg2Rad(double deg)
        {
            return (deg * Math.PI / 180.0);
        }

        private static double Rad2Deg(double rad)
        {
            return (rad / Math.PI * 180.0);
        }
    }
}
