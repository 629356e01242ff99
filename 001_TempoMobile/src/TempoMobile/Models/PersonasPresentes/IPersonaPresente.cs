/*
 * Like IPersona but without Id or IsEquipo, and it adds an eTipoPersona TipoPersona; CompleteName
 * is read-only and every other member settable.
 */
using TempoMobile.WebClient.PCL.Enumerations;
using Xamarin.Forms;

namespace TempoMobile.Models.PersonasPresentes
{
    public interface IPersonaPresente
    {
        string CompleteName { get; }

        int? UsuarioId { get; set; }

        ImageSource Image { get; set; }

        byte[] Stream { get; set; }

        eTipoPersona TipoPersona { get; set; }

        bool TieneFoto { get; set; }
    }
}
