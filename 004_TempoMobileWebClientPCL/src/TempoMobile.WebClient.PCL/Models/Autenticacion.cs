/*
 * Holds string constants for HTTP authorization: the Basic and Bearer scheme names, the header
 * names, and quoted fragments of a WWW-Authenticate value that mark an invalid or expired token,
 * with eTokenError naming those two cases.
 */
using System.Net.Http.Headers;

namespace TempoMobile.WebClient.PCL.Models
{
    public static class Autenticacion
    {
        public const string BasicScheme = "Basic";
        public const string BearerToken = "Bearer";

        public const string AuthorizationHeader = "Authorization";
        public const string WWWAuthenticateHeader = "WWW-Authenticate";
        /// <summary>
        /// The fragment includes its double quotes, so it matches the value as written inside a
        /// header and not just the bare word.
        /// </summary>
        public const string INVALID_TOKEN_ERROR = "error=\"invalid_token\"";
        public const string TOKEN_EXPIRED_ERROR_DESCRIPTION = "error_description=\"The access token expired\"";
        public const string TOKEN_VALIDATION_ERROR_DESCRIPTION = "error_description=\"The access token is not valid\"";
        public const string TOKEN_ERROR_CORE = "token_error";
    }
    public enum eTokenError
    {
        Invalid,
        Expired
    }
}
