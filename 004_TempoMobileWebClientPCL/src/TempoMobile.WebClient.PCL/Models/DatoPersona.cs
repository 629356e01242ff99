/*
 * Identifies a person by Id together with its eTipoPersona kind.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    using Enumerations;

    public class DatoPersona
    {
        public int Id { get; set; }

        public eTipoPersona TipoPersona { get; set; }
    }
}
