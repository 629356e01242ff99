/*
 * Copies property values between two objects of the same type by reflection.
 */
using System.Linq;
using System.Reflection;

namespace TempoMobile.WebClient.PCL.Models
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Properties come from typeof(T), the static type, so extra properties of a derived
        /// runtime type are skipped. Values are assigned by reference, so lists and arrays end up
        /// shared between source and destination.
        /// </summary>
        public static void CopyPropertiesTo<T>(this T source, T dest)
        {
            var sourceProps = typeof(T).GetRuntimeProperties().Where(x => x.CanRead).ToList();
            var destProps = typeof(T).GetRuntimeProperties().Where(x => x.CanRead).ToList();

            foreach (var sourceProp in sourceProps)
            {
                // Both property lists are built the same way, so each name is found; if two
                // properties share a name, First takes the first one listed.
                if (destProps.Any(x => x.Name == sourceProp.Name))
                {
                    var p = destProps.First(x => x.Name == sourceProp.Name);
                    if (p.CanWrite)
                    {
                        // check if the property can be set or no.
                        p.SetValue(dest, sourceProp.GetValue(source, null), null);
                    }
                }
            }
        }
    }
}
