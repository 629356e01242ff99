using System;
using System.Threading.Tasks;

namespace TempoMobile.Core.WebApiHelpers
{
    public interface ITokenStore
    {
        /// <summary>
        /// obtiene el token de acceso para la autenticación con el servidor
        /// </summary>
        /// <returns></returns>
        string GetAccessToken();

        /// <summary>
        /// obtiene el accessToken y el token cifrado con el que se ha continuado para la autenticación con el servidor del dispositivo
        /// como concatenación de ambos
        /// </summary>
        /// <returns></returns>
        string GetToken();

        /// <summary>
        /// Guarda el accessToken, el idToken, la expiracion del accesToken y la fecha de alta del idToken debidamente cifrados
        /// tambien se salva el nombre del usuario ya cifrado
        /// </summary>
        Task SaveToken(string accessToken, string idToken, string userName, DateTimeOffset? authenticationTime, string refreshToken, DateTimeOffset accessTokenExpiration);

        /// <summary>
        /// elimina los tokens y los datos del usuario cifrados y almacenados en local
        /// </summary>
        void ResetToken();

        void CancelProcess();

        void InitToken();

        /// <summary>
        /// obtiene la info del token de tipo Id
        /// </summary>
        /// <returns></returns>
        string GetIdTokenInfo();

        /// <summary>
        /// obtiene la info del token de tipo Access
        /// </summary>
        /// <returns></returns>
        string GetAccessTokenInfo();
    }
}
