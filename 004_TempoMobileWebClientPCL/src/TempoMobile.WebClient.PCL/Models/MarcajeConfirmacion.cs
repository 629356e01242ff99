/*
 * Carries a person id, a person-type code and coordinates for confirming a clock record.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class MarcajeConfirmacion
    {
        public int PersonaId { get; set; }
        public int TipoPersona { get; set; }
        public GeoLocalizacionModel Coordenadas { get; set; }
    }
}
