/*
 * Extends the Usuario repository with queries for the oldest and latest logged user, a reset of
 * update dates, and storing, clearing and reading a Token.
 */
using System.Threading.Tasks;
using FenveRix.Repositories;
using TempoMobile.Core.Models;

namespace TempoMobile.Core.Repositories.Interfaces
{
    public interface IUsuarioRepository : IRepository<Usuario>
    {
        Task DeleteOldestUserAsync();

        Task<Usuario> GetOldestUserLoggedAsync();

        Task<Usuario> GetLastestUserLoggedAsync();

        Task ResetLastUpdateDatesAsync();

        Usuario GetLastestUserLogged();

        Task UpdateToken(Token token);

        Task ClearToken();

        Token GetToken();
    }
}
