/*
 * Declares a generic Clone whose argument and result share the reference type T.
 */
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IClonable
    {
        T Clone<T>(T originalObject) where T : class;
    }
}
