/*
 * Declares account operations: login, logout, fetching and saving the profile and its image,
 * changing the password and checking password length. Most of them return WebClientResult.
 */
using Plugin.Media.Abstractions;
using System.Threading.Tasks;
using TempoMobile.Core.WebApiHelpers;
using Usuario = TempoMobile.WebClient.PCL.Models.Usuario;

namespace TempoMobile.Core.Services.Interfaces
{
    /// <summary>
    /// Usuario here is the WebClient.PCL model through the alias above, not the
    /// TempoMobile.Core.Models.Usuario used by IUsuarioRepository.
    /// </summary>
    public interface IAccountService
    {
        Task<WebClientResult> LoginAsync(string username, string password, bool canChangePassword);
        Task LogoutAsync();
        Task<Usuario> SolicitarPerfilAsync();
        Task<byte[]> SolicitarImagenPerfilAsync();
        Task<byte[]> SolicitarCustomLink();
        Task<WebClientResult<Usuario>> GuardarPerfilAsync(string username, string email, string idioma, string comentarioEstado, int? paginaInicial);
        /// <summary>
        /// The false default of borrarImagen is compiled into each calling site, so changing it
        /// reaches callers only after they are rebuilt.
        /// </summary>
        Task<WebClientResult> GuardarImagenPerfilAsync(Usuario usuario, MediaFile imagenMediaFile, bool borrarImagen = false);
        Task<WebClientResult> CambiarPasswordAsync(string password);
        bool ValidarLongitudPassword(string password);
    }
}
