/*
 * Holds a person's summary: ids, name, surnames, comment, department, an integer presence state
 * and whether a photo exists. UsuarioId is nullable, so a person may have no linked user.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class Persona
    {
        public int Id { get; set; }

        public int? UsuarioId { get; set; }

        public string Nombre { get; set; }

        public string Apellidos { get; set; }

        public string Comentario { get; set; }

        public string Departamento { get; set; }
        public int EstadoDePresencia { get; set; }

        public bool TieneFoto { get; set; }
    }
}
