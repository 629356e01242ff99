/*
 * Stores Usuario records in the main database and keeps the sign-in tokens on the user with the
 * latest FechaUltimoLogin. UpdateToken, ClearToken and GetToken all find that user through
 * GetLastestUserLogged, so whichever user logged in last owns the token. With an empty table they
 * do nothing or return null. ClearToken empties IdToken, and after that GetToken returns null.
 */
using FenveRix.Repositories;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;

namespace TempoMobile.Services
{
    public class UsuarioRepository : BaseRepository<Usuario>, IUsuarioRepository
    {
        public UsuarioRepository()
            : base(TMConstants.DATABASE_NAME)
        {
        }

        /// <summary>
        /// Ascending order by FechaUltimoLogin puts the least recently logged-in user first; only
        /// that row is deleted, and nothing happens when the table is empty.
        /// </summary>
        public async Task DeleteOldestUserAsync()
        {
            var user = (await OrderByAsync(u => u.FechaUltimoLogin)).FirstOrDefault();
            if (user != null)
            {
                await DeleteAsync(user);
            }
        }

        public async Task<Usuario> GetOldestUserLoggedAsync()
        {
            return (await OrderByAsync(u => u.FechaUltimoLogin)).FirstOrDefault();
        }

        public async Task<Usuario> GetLastestUserLoggedAsync()
        {
            return (await OrderByDescendingAsync(u => u.FechaUltimoLogin)).FirstOrDefault();
        }

        public Usuario GetLastestUserLogged()
        {
            return OrderByDescending(u => u.FechaUltimoLogin).FirstOrDefault();
        }

        /// <summary>
        /// Opens its own connection on databasePath, with DateTime values stored as ticks, and
        /// zeroes FechaUltimaSincronizacion on every row, not only on the current user's.
        /// </summary>
        public async Task ResetLastUpdateDatesAsync()
        {
            var db = new SQLiteAsyncConnection(databasePath, true);
            await db.ExecuteAsync("UPDATE Usuario SET FechaUltimaSincronizacion = 0");
        }

        /// <summary>
        /// Copies the six token fields onto the latest user and saves it; UserName is not copied,
        /// and when there is no user nothing is stored.
        /// </summary>
        public async Task UpdateToken(Token token)
        {
            var user = GetLastestUserLogged();
            if (user != null)
            {
                user.IdToken = token.IdToken;
                user.AccessToken = token.AccessToken;
                user.RefreshToken = token.RefreshToken;
                user.AuthenticationTime = token.AuthenticationTime;
                user.AccessTokenExpiration = token.AccessTokenExpiration;
                user.RefreshTokenExpirationLimited = token.RefreshTokenExpirationLimited;
                await UpdateAsync(user);
            }
        }

        public async Task ClearToken()
        {
            var user = GetLastestUserLogged();
            if (user == null)
            {
                return;
            }
            user.IdToken = "";
            user.AccessToken = "";
            user.RefreshToken = "";
            user.AuthenticationTime = DateTime.MinValue;
            user.AccessTokenExpiration = DateTime.MinValue;
            user.RefreshTokenExpirationLimited = DateTime.MinValue;
            await UpdateAsync(user);
        }

        public Token GetToken()
        {
            Usuario loggedUser = GetLastestUserLogged();
            Token token = null;
            if ((loggedUser != null) && (loggedUser.IdToken != null && !string.IsNullOrEmpty(loggedUser.IdToken)))
            {
                // SpecifyKind labels the stored times as UTC without shifting them, so they must
                // have been saved as UTC values.
                token = new Token()
                {
                    IdToken = loggedUser.IdToken,
                    AccessToken = loggedUser.AccessToken,
                    RefreshToken = loggedUser.RefreshToken,
                    AuthenticationTime = DateTime.SpecifyKind(loggedUser.AuthenticationTime, DateTimeKind.Utc),
                    AccessTokenExpiration = DateTime.SpecifyKind(loggedUser.AccessTokenExpiration, DateTimeKind.Utc),
                    RefreshTokenExpirationLimited = DateTime.SpecifyKind(loggedUser.RefreshTokenExpirationLimited, DateTimeKind.Utc),
                    UserName = loggedUser.Username
                };
            }
            return token;
        }
    }
}
