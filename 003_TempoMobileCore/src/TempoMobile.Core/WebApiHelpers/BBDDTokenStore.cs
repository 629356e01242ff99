/*
 * Keeps the current OpenID token in memory, persists it to the user repository, mirrors it into
 * UsuarioSettings and schedules a background refresh before it expires. InitToken loads the token
 * from the repository, or rebuilds it from settings, and starts a refresh when none is pending.
 * SaveToken stores a new token and reschedules. RefreshToken waits for the token's
 * RefreshTokenExpirationLimited time, calls the OpenID service through IWebClientCaller and, on
 * success, feeds the result back into SaveToken, so the refresh repeats. The source field ties
 * these steps together, and UsuarioSettings.RefreshingToken makes a refresh skip while another is
 * flagged as running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Models;
using TempoMobile.Core.Models.OpenID;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.Helpers;
using TempoMobile.WebClient.PCL.Exceptions;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Core.WebApiHelpers
{
    public class BBDDTokenStore : ITokenStore
    {
        /// <summary>
        /// Cancellation source of the pending refresh; null when none is scheduled. ScheduleProcess
        /// replaces it and CancelProcess clears it.
        /// </summary>
        CancellationTokenSource source;
        /// <summary>
        /// Current token; null before InitToken or after ResetToken, in which case the getters
        /// return null.
        /// </summary>
        private Token token;
        private readonly IOpendIDService openIDService;
        private readonly IUsuarioRepository usuarioRepository;
        private readonly IWebClientCaller webClientCaller;

        public BBDDTokenStore(IOpendIDService openIDService, IUsuarioRepository usuarioRepository, IWebClientCaller webClientCaller)
        {
            this.openIDService = openIDService;
            this.usuarioRepository = usuarioRepository;
            this.webClientCaller = webClientCaller;
        }

        public string GetAccessToken()
        {
            return token?.AccessToken;
        }
        public string GetToken()
        {
            return token?.IdToken;
        }
        public void ResetToken() 
        {
            // Clears the token from three places (the repository, the settings mirror and memory)
            // and cancels any pending refresh.
            usuarioRepository.ClearToken();
            SettingsHelpers.VolcadoDeToken(null); // limpiamos el settings
            CleanProcess();
        }
        public string GetIdTokenInfo()
        {
            return $"idtoken: token is null? {token == null} token?.IdToken: {token?.IdToken} UsuarioSettings.IDTOKEN: {UsuarioSettings.IDTOKEN}";
        }
        public string GetAccessTokenInfo()
        {
            return $"accessToken: token is null? {token == null} token?.AccessToken: {token?.AccessToken} UsuarioSettings.ACCESSTOKEN: {UsuarioSettings.ACCESSTOKEN}";
        }

        public void InitToken()
        {
            // The repository is tried first; when it holds nothing, the token is rebuilt from the
            // values mirrored in UsuarioSettings.
            token = usuarioRepository.GetToken();
            if (token == null)
            {
                // buscamos en el settings : en la entrada directa por URL
                token = new Token()
                {
                    AccessToken = UsuarioSettings.ACCESSTOKEN,
                    IdToken = UsuarioSettings.IDTOKEN,
                    RefreshToken = UsuarioSettings.REFRESHTOKEN,
                    AccessTokenExpiration = UsuarioSettings.ACCESSTOKENEXPIRATION ,
                    RefreshTokenExpirationLimited = UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED,
                    UserName = UsuarioSettings.USERNAME,
                    AuthenticationTime = UsuarioSettings.AUTHENTICATIONTIME
                };
            }
            // A refresh starts only when none is pending. RefreshToken is async void, so it runs
            // on this thread until its first await. If the token has no refresh token,
            // RefreshToken returns at once but source stays set, so later InitToken calls schedule
            // nothing until SaveToken or CancelProcess replaces it.
            if (token != null && source == null)
            {
                source = new CancellationTokenSource();
                RefreshToken(source);
            }
        }

        public async Task SaveToken(string accessToken, string idToken, string userName, DateTimeOffset? authenticationTime, string refreshToken, DateTimeOffset accessTokenExpiration)
        {
            string tokenId;

            // A null id token in the new values keeps the stored one, so a result without an id
            // token does not erase it.
            if (token != null && 
                token.IdToken != null && idToken == null)
            {
                tokenId = token.IdToken;
            }
            else
            {
                tokenId = idToken;
            }

            // Example: an expiration 60 minutes ahead exceeds 30, so the limit becomes UTC now
            // plus 30 minutes; one 20 minutes ahead is used as it is. The 5-second margin matches
            // the one RefreshToken subtracts before waiting.
            var accessDate = new DateTimeOffset();
            // ajustamos el access token expiration a 30 min max , (en la mayoria de proyectos se deja en infinito y se lleva control por refresh)
            if ((accessTokenExpiration - DateTimeOffset.Now.AddSeconds(5)).TotalMinutes > 30)
            { 
                var newAccessd = new DateTime(); 
                newAccessd = DateTime.Now;
                newAccessd = newAccessd.ToUniversalTime();
                accessDate = newAccessd.AddMinutes(30);
            }
            else
            {
                accessDate = accessTokenExpiration;
            }

            // A missing authentication time becomes DateTime.MinValue.
            var aut = authenticationTime.HasValue ? authenticationTime.Value.DateTime : DateTime.MinValue;
            // AccessTokenExpiration keeps the value passed in, while RefreshTokenExpirationLimited
            // holds the capped UTC time that RefreshToken waits for.
            token = new Token()
            {
                AccessToken = accessToken,
                IdToken = tokenId,
                RefreshToken = refreshToken,
                AccessTokenExpiration = accessTokenExpiration.DateTime,
                UserName = userName,
                AuthenticationTime = aut,
                RefreshTokenExpirationLimited = accessDate.UtcDateTime
            };
            // The token is persisted first, then mirrored to settings, then any pending refresh is
            // replaced by one timed from the new token.
            await usuarioRepository.UpdateToken(token);
            // actualizamos el valor en el setting
            SettingsHelpers.VolcadoDeToken(token);
            ScheduleProcess();
        }

        public void CancelProcess()
        {
            if (source != null)
            {
                // Cancel signals the pending RefreshToken, which checks the flag before and after
                // its delay. The source is then disposed and cleared so that InitToken may start
                // another refresh.
                source.Cancel();
                source.Dispose();
                source = null;
            }
        }

        private void ScheduleProcess()
        {
            try
            {
                CancelProcess();
                source = new CancellationTokenSource();
                // Task.Run receives the token, so a cancel before the task starts skips the run;
                // any exception raised while scheduling is swallowed.
                Task.Run(() => { RefreshToken(source); }, source.Token);

            }
            catch (Exception)
            {
            }
        }

        private async void RefreshToken(CancellationTokenSource source)
        {
            // Waits until five seconds before RefreshTokenExpirationLimited, both in UTC. Example:
            // a limit 30 minutes ahead gives a delay of about 29 minutes 55 seconds; a limit
            // already past gives no delay.
            var expirationLimited = token.RefreshTokenExpirationLimited;
            var newDate = DateTime.Now;
            newDate = newDate.ToUniversalTime();
            var remainTime = expirationLimited - newDate.AddSeconds(5);
            if (string.IsNullOrEmpty(token.RefreshToken)) return; //no hay refresh token => no hacemos nada
            if (source.IsCancellationRequested) return;
            // The delay takes no cancellation token, so a cancel is noticed only after the delay
            // ends, at the next check.
            if (remainTime.TotalMilliseconds > 0) await Task.Delay(remainTime);
            if (source.IsCancellationRequested) return;

            // Skips when the shared settings flag shows another refresh running; every path below
            // that sets the flag clears it again.
            if (UsuarioSettings.RefreshingToken) return;

            string strFormatResult = $"CALL REFRESH TOKEN - RefreshToken: {HideSecret(token.RefreshToken)} \nUserName: {token.UserName} \nAuthenticationTime: {token.AuthenticationTime.ToString("o")} \nLastRefreshTokenExpirationLimited: {token.RefreshTokenExpirationLimited.ToString("o")}";

            try
            {
                UsuarioSettings.RefreshingToken = true;
                var result = await webClientCaller.ExecuteAction(()=> { 
                    return openIDService.RefreshTokenAsync(token.RefreshToken, token.UserName, token.AuthenticationTime); });
                // Success is false on lost connectivity or on any exception from the service call,
                // since ExecuteAction catches them. The token is then reset and listeners are told
                // the user is unauthorized.
                if (!result.Success)
                {
                    ResetToken();
                    OpenId_REFRESH_ERROR exception = new OpenId_REFRESH_ERROR(strFormatResult);
                    Core.CrashReporting.CrashReport.Instance.Send(exception);
                    NotificationCenter.Unauthorized.RaiseUnauthorizedEvent("NO HAY CONEXION");
                    UsuarioSettings.RefreshingToken = false;
                    return;
                }
                LoginResult loginResult = result.Result;
                strFormatResult = $"{strFormatResult}{Environment.NewLine}" +
                        $"RESULT REFRESH TOKEN - IsError: {loginResult.IsError.ToString()} \nError: {loginResult.Error} \nAccessToken: {HideSecret(loginResult.AccessToken)} \nIdentityToken: {HideSecret(loginResult.IdentityToken)} \nUsername: {loginResult.Username} \nAuthenticationTime: {loginResult.AuthenticationTime?.ToString("o")} \nRefreshToken: {HideSecret(loginResult.RefreshToken)} \nAccessTokenExpiration: {loginResult.AccessTokenExpiration.ToString("o")}";
                if (!loginResult.IsError)
                {
                    // Saving reschedules through ScheduleProcess, which cancels the current source
                    // and starts the next refresh from the new token.
                    await SaveToken(loginResult.AccessToken,
                                    loginResult.IdentityToken,
                                    loginResult.Username,
                                    loginResult.AuthenticationTime,
                                    loginResult.RefreshToken,
                                    loginResult.AccessTokenExpiration);
                    strFormatResult = $"{strFormatResult}\n RefreshTokenExpirationLimited: {UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED.ToString("o")}";
                    new OpenId_REFRESH_OK(strFormatResult);
                }
                else if(!source.IsCancellationRequested)
                {
                    ResetToken();
                    OpenId_REFRESH_ERROR exception = new OpenId_REFRESH_ERROR(strFormatResult);
                    Core.CrashReporting.CrashReport.Instance.Send(exception);
                    NotificationCenter.Unauthorized.RaiseUnauthorizedEvent(loginResult.Error);
                }
                UsuarioSettings.RefreshingToken = false;
            }
            catch (Exception)
            {
                OpenId_REFRESH_ERROR exception = new OpenId_REFRESH_ERROR(strFormatResult);
                Core.CrashReporting.CrashReport.Instance.Send(exception);
                UsuarioSettings.RefreshingToken = false;
            }
        }

        private static string HideSecret(string value)
        {
            // Null or empty stays as it is, and any other value becomes ***, so the log shows
            // whether a value was present without showing it.
            return string.IsNullOrEmpty(value) ? value : "***";
        }

        private void CleanProcess() 
        {
            // Unlike ResetToken, this clears only the in-memory state, not the repository or
            // settings.
            token = null;
            CancelProcess();
        }
    }
}
