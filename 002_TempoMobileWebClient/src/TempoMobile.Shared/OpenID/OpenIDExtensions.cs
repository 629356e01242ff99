/*
 * Fills an OidcClientOptions instance in place from static configuration and the IBrowser resolved
 * from the Autofac container, then returns that same instance so callers can chain it off a
 * constructor. Every OIDC call in OpenIDService except the password change builds its options this
 * way, so one change here changes login, logout and refresh together.
 */
using Autofac;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using static TempoMobile.Core.TMSettings;
using FenveRix.Bootstrapping;

namespace TempoMobile.Shared
{
    public static class OidcClientOptionsExtensions
    {
        public static OidcClientOptions BuildClient(this OidcClientOptions options)
        {
            var authorityUrl = ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL;
            // Autofac's Resolve throws when no IBrowser is registered, so the bootstrapper must
            // have built the container before any login or logout starts.
            var browser = Bootstrapper.Container.Resolve<IBrowser>();

            options.Authority = authorityUrl;
            options.ClientId = ConfiguracionSettings.OPENID_CLIENT_ID;
            options.ClientSecret = ConfiguracionSettings.OPENID_CLIENT_SECRET;
            options.Scope = ConfiguracionSettings.OPENID_SCOPE;
            options.RedirectUri = ConfiguracionSettings.OPENID_REDIRECT_URL;
            // Login and logout return to the same callback address.
            options.PostLogoutRedirectUri = ConfiguracionSettings.OPENID_REDIRECT_URL;
            options.RefreshDiscoveryDocumentForLogin = true;
            options.Browser = browser;
            // A new Policy replaces whatever the caller had set, so the Policy changes below and
            // in RefreshTokenAsync must come after this line to take effect.
            options.Policy = new Policy { ValidSignatureAlgorithms = new System.Collections.Generic.HashSet<string> { "RS256", "RS384", "RS512", "HS256", "HS384", "HS512" } };

            //load user profile data
            options.LoadProfile = ConfiguracionSettings.OPENID_LOAD_PROFILE;
            
            options.Policy.Discovery.ValidateEndpoints = false;
            options.Policy.RequireAccessTokenHash = false;

            return options;
        }
    }
}
