/*
 * Contract exposing Id, an optional UsuarioId, a read-only CompleteName, an ImageSource beside a
 * byte array, and IsEquipo and TieneFoto flags.
 */
using Xamarin.Forms;

namespace TempoMobile.Models.Equipo
{
    public interface IPersona
    {
        int Id { get; set; }

        string CompleteName { get; }

        int? UsuarioId { get; set; }

        ImageSource Image { get; set; }

        byte[] Stream { get; set; }

        bool IsEquipo { get; set; }

        bool TieneFoto { get; set; }
    }
}
