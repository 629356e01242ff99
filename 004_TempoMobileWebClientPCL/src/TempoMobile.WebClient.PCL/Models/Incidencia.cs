/*
 * Defines incidences identified by Id, with daily and hourly subclasses whose equality also
 * requires the same subclass. List lookups such as Contains and IndexOf rely on these overrides.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Incidencia : UsuarioBaseModel
    {
        public int Id { get; set; }

        public string Nombre { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as Incidencia;

            if (item == null)
            {
                return false;
            }

            return this.Id == item.Id;
        }
    }

    public class IncidenciaDiaria : Incidencia
    {
        /// <summary>
        /// An IncidenciaDiaria equals only another IncidenciaDiaria with the same Id. The base
        /// check has no such type rule, so incidencia.Equals(diaria) can be true while
        /// diaria.Equals(incidencia) is false.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as IncidenciaDiaria;

            if (item == null)
            {
                return false;
            }

            return this.Id == item.Id;
        }
    }

    public class IncidenciaPorHoras : Incidencia
    {
        /// <summary>
        /// Follows the same rule as IncidenciaDiaria: the same Id is not enough unless the other
        /// object is also an IncidenciaPorHoras.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as IncidenciaPorHoras;

            if (item == null)
            {
                return false;
            }

            return this.Id == item.Id;
        }
    }
}
