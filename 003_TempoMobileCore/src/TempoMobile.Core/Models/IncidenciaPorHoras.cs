/*
 * Hourly incident, equal to another IncidenciaPorHoras (or subclass) with the same Id; any other
 * type or null gives false.
 */
using TempoMobile.WebClient.PCL;

namespace TempoMobile.Core.Models
{
    public class IncidenciaPorHoras : Incidencia
    {
        public override bool Equals(object obj)
        {
            IncidenciaPorHoras otherObj = obj as IncidenciaPorHoras;
            if (((object)otherObj) == null)
            {
                return false;
            }

            return this.Id == otherObj.Id;
        }
    }
}
