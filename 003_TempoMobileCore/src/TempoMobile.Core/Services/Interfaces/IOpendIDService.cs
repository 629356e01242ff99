/*
 * Declares the OpenID flow: interactive login and token refresh both yield a LoginResult, while
 * password change and logout return plain Tasks.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Models.OpenID;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IOpendIDService
    {
        Task<LoginResult> LoginAsync();
        Task ChangePasswordAsync();
        /// <summary>
        /// Refreshing needs the refresh token, the user name and the original authentication time.
        /// </summary>
        Task<LoginResult> RefreshTokenAsync(string refreshToken, string username, DateTime AuthenticationTime);
        Task LogoutAsync(string token);
    }
}
