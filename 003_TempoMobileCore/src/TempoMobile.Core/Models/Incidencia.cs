/*
 * Per-user incident with an Id and a name. Equals treats any Incidencia, including subclass
 * instances, with the same Id as equal.
 */
using FenveRix.Entities;

namespace TempoMobile.Core.Models
{
    public class Incidencia : UsuarioBaseModel
    {
        public int Id { get; set; }
        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            Incidencia otherObj = obj as Incidencia;

            if (((object)otherObj) == null)
            {
                return false;
            }

            return this.Id == otherObj.Id;
        }
    }
}
