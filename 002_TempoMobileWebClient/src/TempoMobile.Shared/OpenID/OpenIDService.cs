/*
 * Wraps IdentityModel's OidcClient for login, logout, token refresh and the password-change page.
 * Each method builds fresh options, so no client state carries over between calls. Settings come
 * from static configuration, and the user's language setting is passed on as ui_locales. No
 * exception leaves any method: each is sent to CrashReport and swallowed. Login and refresh return
 * null on cancellation and a LoginResult holding only Error on any other failure, while logout and
 * password change just return.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using System.IdentityModel.Tokens.Jwt;
using FenveRix.Bootstrapping;
using TempoMobile.Core.Models.OpenID;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.CrashReporting;
using LoginResult = TempoMobile.Core.Models.OpenID.LoginResult;

namespace TempoMobile.Shared
{
    public class OpenIDService : IOpendIDService
    {
        /// <summary>
        /// Claim type read from the identity token. When its value parses as true, the user counts
        /// as externally authenticated and CanChangePassword becomes false.
        /// </summary>
        private const string EXTERNAL_AUTH = "tempo:external_auth";

        private readonly IConfiguracionService _configuracionService;

        public OpenIDService(IConfiguracionService configuracionService)
        {
            _configuracionService = configuracionService;
        }

        /// <summary>
        /// Runs the interactive browser login, then parses the identity token with ReadJwtToken,
        /// which only decodes it, to pull out the username and the external-auth flag before
        /// copying the tokens into the app's own LoginResult.
        /// </summary>
        public async Task<LoginResult> LoginAsync()
        {
            LoginResult tmResult = null;
            try
            {
                var options = new OidcClientOptions().BuildClient();

                var client = new OidcClient(options);
                
                var request = new LoginRequest();
                var extraParameters = new Parameters();
                // The isForms flag and ui_locales go on the authorize request as front-channel
                // extra parameters.
                if (_configuracionService.IsForms)
                {
                    extraParameters.Add("isForms", "true");
                }

                var idioma = UsuarioSettings.IDIOMA;
                // A null or empty language setting falls back to "es". A setting of "en" sends
                // ui_locales=en.
                extraParameters.Add("ui_locales", String.IsNullOrEmpty(idioma) ? "es" : idioma);

                request.FrontChannelExtraParameters = extraParameters;
                
                // CancellationToken.None means only the browser, by closing or timing out, can
                // cancel the login.
                var result = await client.LoginAsync(request, CancellationToken.None);

                var handler = new JwtSecurityTokenHandler();
                // If the result has no identity token, as after a failed login, ReadJwtToken
                // throws. The general catch then returns the exception message rather than
                // result.Error.
                var externalClaimToken = handler.ReadJwtToken(result.IdentityToken);
                string username="";

                // The username claim is matched case-insensitively on the raw token first. Only if
                // it is absent there is the user principal from OidcClient asked, and Username
                // stays null when neither has it.
                if (externalClaimToken.Claims.Any(c => c.Type.Equals(ConfiguracionSettings.OPENID_CLAIM_USERNAME, StringComparison.InvariantCultureIgnoreCase)))
                {
                    username = externalClaimToken.Claims.ToList().Where(claim => claim.Type.Equals(ConfiguracionSettings.OPENID_CLAIM_USERNAME, StringComparison.InvariantCultureIgnoreCase)).First().Value;
                }
                else
                {
                    username = result.User?.FindFirst(ConfiguracionSettings.OPENID_CLAIM_USERNAME)?.Value;
                }
                
                // This is null when the token carries no external-auth claim.
                var isExternal = externalClaimToken.Claims.FirstOrDefault(claim => claim.Type.Equals(EXTERNAL_AUTH, StringComparison.InvariantCultureIgnoreCase))?.Value;
                
                // CanChangePassword is true when the claim is missing or parses as false, so
                // "True" or "true" gives false. A value that is not a boolean makes bool.Parse
                // throw into the general catch.
                tmResult = new LoginResult
                {
                    Error = result.Error,
                    AccessToken = result.AccessToken,
                    AccessTokenExpiration = result.AccessTokenExpiration,
                    AuthenticationTime = result.AuthenticationTime,
                    IdentityToken = result.IdentityToken,
                    RefreshToken = result.RefreshToken,
                    Username = username,
                    CanChangePassword = isExternal == null || !bool.Parse(isExternal)
                };
            }
            catch (TaskCanceledException ex)
            {
                // Cancellation leaves tmResult null, so callers get null rather than a result with
                // Error set.
                CrashReport.Instance.Send(ex);
                // Cancelled, fine.
            }
            catch (Exception ex)
            {
                CrashReport.Instance.Send(ex);
                // Only Error is filled, so tokens and username are null on this path.
                tmResult = new LoginResult
                {
                    Error = ex.Message
                };
            }
            return tmResult;
        }

        /// <summary>
        /// Builds the end-session URL with the given token as id_token_hint, adds the user's
        /// language, and opens it in a visible browser that returns to the configured redirect URL.
        /// </summary>
        public async Task LogoutAsync(string token)
        {

            try
            {
                var request = new LogoutRequest
                {
                    IdTokenHint = token
                };

                var options = new OidcClientOptions().BuildClient();

                var client = new OidcClient(options);
                var endSessionUrl = await client.PrepareLogoutAsync(request);

                var url = endSessionUrl;

                if (!String.IsNullOrEmpty(UsuarioSettings.IDIOMA))
                {
                    // The locale is joined with '&' onto the query of the prepared end-session
                    // URL. For example, a language setting of "ca" appends "&ui_locales=ca".
                    url += $"&ui_locales={UsuarioSettings.IDIOMA}";
                }

                // The browser and timeout come from the options built above, so they match the
                // ones the login used.
                var browserOptions = new BrowserOptions(url, options.RedirectUri)
                {
                    Timeout = options.BrowserTimeout,
                    DisplayMode = DisplayMode.Visible
                };

                var logoutResult = await options.Browser.InvokeAsync(browserOptions);

            }
            catch (TaskCanceledException ex)
            {
                CrashReport.Instance.Send(ex);
                // Cancelled, fine.
            }
            catch (Exception ex)
            {
                CrashReport.Instance.Send(ex);

            }
        }

        /// <summary>
        /// Opens the authority's ChangePassword page directly in the browser with no OIDC exchange.
        /// The options object only groups the authority, the redirect URL and the resolved browser
        /// for building the URL and invoking the browser.
        /// </summary>
        public async Task ChangePasswordAsync()
        {
            try
            {
                var authorityUrl = ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL;
                var browser = Bootstrapper.Container.Resolve<IBrowser>();

                var options = new OidcClientOptions
                {
                    Authority = authorityUrl,
                    RedirectUri = ConfiguracionSettings.OPENID_REDIRECT_URL,
                    PostLogoutRedirectUri = ConfiguracionSettings.OPENID_REDIRECT_URL,
                    Browser = browser,
                };

                var idioma = string.Empty;

                if (!string.IsNullOrEmpty(UsuarioSettings.IDIOMA))
                {
                    idioma = $"&ui_locales={UsuarioSettings.IDIOMA}";
                }

                // With a language setting of "en", the result is
                // "{authority}/Management/ChangePassword?ReturnUrl={redirect}&ui_locales=en", and
                // without one the locale part is dropped.
                var url = $"{options.Authority}/Management/ChangePassword?ReturnUrl={ConfiguracionSettings.OPENID_REDIRECT_URL}{idioma}";

                // Unlike logout, the timeout here is a fixed two minutes rather than the options'
                // BrowserTimeout.
                var browserOptions = new BrowserOptions(url, ConfiguracionSettings.OPENID_REDIRECT_URL)
                {
                    Timeout = TimeSpan.FromMinutes(2),
                    DisplayMode = DisplayMode.Visible
                };

                var logoutResult = await options.Browser.InvokeAsync(browserOptions);

            }
            catch (TaskCanceledException ex)
            {
                CrashReport.Instance.Send(ex);
                // Cancelled, fine.
            }
            catch (Exception ex)
            {
                CrashReport.Instance.Send(ex);
            }
        }
        /// <summary>
        /// Exchanges the refresh token for new tokens. The refresh response is not parsed for
        /// claims, so Username and AuthenticationTime are copied from the arguments, and the
        /// access-token expiry is converted to UTC.
        /// </summary>
        public async Task<LoginResult> RefreshTokenAsync(string refreshToken, string username, DateTime AuthenticationTime)
        {
            LoginResult tmResult = null;
            try
            {
                var options = new OidcClientOptions().BuildClient();
                // This must follow BuildClient, which replaces the Policy, or the requirement
                // would be lost. With it set, a refresh response without an identity token is
                // treated as a failure by OidcClient.
                options.Policy.RequireIdentityTokenOnRefreshTokenResponse = true;
                var client = new OidcClient(options);
                var result = await client.RefreshTokenAsync(refreshToken);

                tmResult = new LoginResult
                {
                    Error = result.Error,
                    AccessToken = result.AccessToken,
                    AccessTokenExpiration = result.AccessTokenExpiration.ToUniversalTime(),
                    AuthenticationTime = AuthenticationTime,
                    IdentityToken = result.IdentityToken,
                    RefreshToken = result.RefreshToken,
                    Username = username,
                };
            }
            catch (TaskCanceledException ex)
            {
                CrashReport.Instance.Send(ex);
                // Cancelled, fine.
            }
            catch (Exception ex)
            {
                CrashReport.Instance.Send(ex);
                tmResult = new LoginResult
                {
                    Error = ex.Message
                };
            }
            return tmResult;
        }
    }
}
