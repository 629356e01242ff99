/*
 * Signs a user in and out through the LoginFeatures endpoints of the base client.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal class LoginClient : BaseClient, ILoginClient
    {
        /// <summary>
        /// Goes through the base class's LoginAsync rather than plain PostAsync, sending the
        /// credentials as a Credenciales body.
        /// </summary>
        public async Task<Usuario> LoginAsync(
            string pUsername,
            string pPassword) =>
                await base.LoginAsync<Credenciales, Usuario>(
                    LoginFeatures.LOGIN.GetConfiguration(),
                        new Credenciales
                        {
                            Username = pUsername,
                            Password = pPassword
                        });

        /// <summary>
        /// Posts an empty string body, and the Usuario result is discarded.
        /// </summary>
        public async Task LogoutAsync() =>
           await PostAsync<string, Usuario>(LoginFeatures.LOGOUT.GetConfiguration(), string.Empty);
    }
}
