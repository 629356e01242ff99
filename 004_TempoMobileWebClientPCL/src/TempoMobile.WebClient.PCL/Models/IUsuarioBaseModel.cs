/*
 * Requires two settable int identifiers; unlike in IAnotacion, UsuarioId here cannot be null.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public interface IUsuarioBaseModel
    {
        int IdInterno { get; set; }

        int UsuarioId { get; set; }
    }
}
