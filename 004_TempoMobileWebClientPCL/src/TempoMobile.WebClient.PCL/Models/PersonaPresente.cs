/*
 * Holds a present person's summary: ids, name, surnames, department, person type and whether a
 * photo exists. It does not derive from Persona.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    using Enumerations;

    public class PersonaPresente
    {
        public int Id { get; set; }

        public int? UsuarioId { get; set; }

        public string Nombre { get; set; }

        public string Apellidos { get; set; }

        public string Departamento { get; set; }

        public eTipoPersona TipoPersona { get; set; }

        public bool TieneFoto { get; set; }
    }
}
