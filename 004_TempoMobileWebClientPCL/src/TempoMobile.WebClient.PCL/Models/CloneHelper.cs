/*
 * Offers two copying helpers: a shallow list copy and a deep copy made by a JSON round trip.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TempoMobile.WebClient.PCL.Models
{
    public static class CloneHelper
    {
        public static List<T> CloneList<T>(List<T> list) where T : class
        {
            // The copy is shallow: the new list holds the same element references, and a null list
            // gives null.
            return list == null ? null : new List<T>(list);
        }

        public static T Clone<T>(this T instance)
        {
            // Only what Newtonsoft.Json writes and can set back survives, so get-only and private
            // state is lost. The result is built as the static type T, which must be
            // constructible, not abstract or an interface.
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(instance));
        }
    }
}
