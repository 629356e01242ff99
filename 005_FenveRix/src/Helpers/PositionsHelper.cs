/*
 * Computes the arithmetic mean of a set of map positions as their center.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Maps;

namespace FenveRix.Helpers
{
    public static class PositionsHelper
    {
        public static Position GetCenter(IEnumerable<Position> positions)
        {
            double longitude = 0;
            double latitude = 0;

            foreach (var position in positions)
            {
                latitude = latitude + position.Latitude;
                longitude = longitude + position.Longitude;
            }

            // An empty sequence divides 0 by 0 and yields NaN for both coordinates. Each Count
            // call enumerates the sequence again.
            var centerLatitude = latitude / positions.Count();
            var centerLongitude =  longitude / positions.Count();

            return new Position(centerLatitude, centerLongitude);
        }
    }
}
