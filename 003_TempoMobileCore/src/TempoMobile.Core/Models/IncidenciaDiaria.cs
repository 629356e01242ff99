/*
 * Daily incident, equal to another IncidenciaDiaria (or subclass) with the same Id; any other type
 * gives false.
 */
namespace TempoMobile.Core.Models
{
    public class IncidenciaDiaria : Incidencia
    {
        public override bool Equals(object obj)
        {
            IncidenciaDiaria otherObj = obj as IncidenciaDiaria;

            if (((object)otherObj) == null)
            {
                return false;
            }

            return this.Id == otherObj.Id;
        }
    }
}
