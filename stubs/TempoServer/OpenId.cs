// Stand-in for the OpenID provider beside the Tempo server (under /oidc): discovery, keys, authorize (signs in the user
// named in the data file, PKCE), token (code and refresh_token grants), userinfo and end session. Tokens are RS256 JWTs.
// Also checks the authorization of the Tempo API calls: Basic user:password, or the Bearer pair issued here (access
// token in Authorization, id token in X-Tempo-Authorization).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;

namespace TempoServer
{
    public class ProveedorOpenId
    {
        private record Codigo(int UsuarioId, string ClientId, string RedirectUri, string Nonce, string CodeChallenge, string Metodo, string Scope, DateTime AuthTime);

        private readonly Estado _estado;
        private readonly RSA _rsa = RSA.Create(2048);
        private readonly string _kid = Guid.NewGuid().ToString("N");
        private readonly ConcurrentDictionary<string, Codigo> _codigos = new();
        private readonly ConcurrentDictionary<string, Codigo> _refrescos = new();

        public ProveedorOpenId(Estado estado)
        {
            _estado = estado;
        }

        private static string Base64Url(byte[] datos) => Convert.ToBase64String(datos).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        private static byte[] DesdeBase64Url(string s) => Convert.FromBase64String(s.Replace('-', '+').Replace('_', '/').PadRight(s.Length + (4 - s.Length % 4) % 4, '='));

        private static string Emisor(HttpRequest r) => $"{r.Scheme}://{r.Host}{r.PathBase}/oidc";

        private static long Segundos(DateTime d) => new DateTimeOffset(d.ToUniversalTime()).ToUnixTimeSeconds();

        private string Firmar(Dictionary<string, object> claims)
        {
            var cabecera = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT", kid = _kid }));
            var cuerpo = Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
            var firma = _rsa.SignData(Encoding.ASCII.GetBytes($"{cabecera}.{cuerpo}"), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return $"{cabecera}.{cuerpo}.{Base64Url(firma)}";
        }

        /// <summary>Comprueba firma y caducidad de un token emitido aquí; devuelve sus claims o null.</summary>
        private JsonElement? Leer(string token, out bool caducado)
        {
            caducado = false;
            var partes = token.Split('.');
            try
            {
                if (partes.Length != 3 || !_rsa.VerifyData(Encoding.ASCII.GetBytes($"{partes[0]}.{partes[1]}"), DesdeBase64Url(partes[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return null;
                }
            }
            catch (FormatException)
            {
                return null;
            }
            var claims = JsonDocument.Parse(DesdeBase64Url(partes[1])).RootElement;
            caducado = claims.GetProperty("exp").GetInt64() < DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return claims;
        }

        /// <summary>Usuario de la autorización de la petición (Basic o Bearer), o null y la respuesta 401 que corresponde.</summary>
        public Persona Autenticar(HttpContext c, out IResult error)
        {
            string cabecera = c.Request.Headers.Authorization;
            error = Results.Json(new { message = "Usuario no autorizado." }, statusCode: 401);
            if (cabecera?.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase) == true)
            {
                string[] credenciales;
                try
                {
                    credenciales = Encoding.UTF8.GetString(Convert.FromBase64String(cabecera.Substring(6).Trim())).Split(':', 2);
                }
                catch (FormatException)
                {
                    return null;
                }
                var u = _estado.Usuario(credenciales[0]);
                return u != null && credenciales.Length == 2 && u.Password == credenciales[1] ? u : null;
            }
            if (cabecera?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true)
            {
                var claims = Leer(cabecera.Substring(7).Trim(), out bool caducado);
                c.Response.Headers.WWWAuthenticate = $"Bearer token_error={(caducado ? 1 : 0)}";
                string idToken = c.Request.Headers["X-Tempo-Authorization"];
                var sub = claims?.GetProperty("sub").GetString();
                // Las llamadas a Tempo llevan además el id token del mismo usuario; userinfo, solo el access token.
                bool par = c.Request.Path.StartsWithSegments("/oidc")
                    || (idToken?.StartsWith("Bearer ") == true && Leer(idToken.Substring(7).Trim(), out _)?.GetProperty("sub").GetString() == sub);
                if (claims != null && !caducado && par && int.TryParse(sub, out int id))
                {
                    c.Response.Headers.Remove("WWW-Authenticate");
                    return _estado.Usuario(id);
                }
            }
            return null;
        }

        private object Tokens(HttpRequest r, Codigo codigo)
        {
            var u = _estado.Usuario(codigo.UsuarioId);
            var ahora = DateTime.UtcNow;
            var expira = ahora.AddSeconds(_estado.OpenId.DuracionToken > 0 ? _estado.OpenId.DuracionToken : 3600);
            var accessToken = Firmar(new Dictionary<string, object>
            {
                ["iss"] = Emisor(r), ["sub"] = u.Id.ToString(), ["aud"] = "tempo", ["client_id"] = codigo.ClientId, ["scope"] = codigo.Scope,
                ["iat"] = Segundos(ahora), ["nbf"] = Segundos(ahora), ["exp"] = Segundos(expira), ["jti"] = Guid.NewGuid().ToString("N")
            });
            var idClaims = new Dictionary<string, object>
            {
                ["iss"] = Emisor(r), ["sub"] = u.Id.ToString(), ["aud"] = codigo.ClientId, ["iat"] = Segundos(ahora), ["nbf"] = Segundos(ahora),
                ["exp"] = Segundos(expira), ["auth_time"] = Segundos(codigo.AuthTime), ["name"] = u.NombreCompleto, ["email"] = u.Email,
                ["at_hash"] = Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(accessToken)).Take(16).ToArray()),
                [ClaimUsuario] = u.Username
            };
            if (codigo.Nonce != null)
            {
                idClaims["nonce"] = codigo.Nonce;
            }
            var refreshToken = Base64Url(RandomNumberGenerator.GetBytes(32));
            _refrescos[refreshToken] = codigo with { Nonce = null };
            return new
            {
                access_token = accessToken, id_token = Firmar(idClaims), refresh_token = refreshToken, token_type = "Bearer",
                expires_in = (int)(expira - ahora).TotalSeconds, scope = codigo.Scope
            };
        }

        private string ClaimUsuario => string.IsNullOrEmpty(_estado.Opcion(10)) ? "preferred_username" : _estado.Opcion(10);

        private static IResult ErrorOAuth(string error) => Results.Json(new { error }, statusCode: 400);

        public void Mapear(WebApplication app)
        {
            app.MapGet("/oidc/.well-known/openid-configuration", (HttpRequest r) => new
            {
                issuer = Emisor(r), authorization_endpoint = Emisor(r) + "/authorize", token_endpoint = Emisor(r) + "/token",
                userinfo_endpoint = Emisor(r) + "/userinfo", end_session_endpoint = Emisor(r) + "/endsession", jwks_uri = Emisor(r) + "/jwks",
                response_types_supported = new[] { "code" }, subject_types_supported = new[] { "public" },
                id_token_signing_alg_values_supported = new[] { "RS256" }, code_challenge_methods_supported = new[] { "S256", "plain" },
                grant_types_supported = new[] { "authorization_code", "refresh_token" },
                scopes_supported = new[] { "openid", "profile", "email", "offline_access" }
            });

            app.MapGet("/oidc/jwks", () =>
            {
                var p = _rsa.ExportParameters(false);
                return new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = _kid, n = Base64Url(p.Modulus), e = Base64Url(p.Exponent) } } };
            });

            // Sin formulario: inicia sesión el usuario que nombra el fichero de datos.
            app.MapGet("/oidc/authorize", (string client_id, string redirect_uri, string response_type, string scope, string state, string nonce, string code_challenge, string code_challenge_method) =>
            {
                var u = _estado.Usuario(_estado.OpenId?.Usuario ?? "");
                // Unlike an OpenID Connect provider, this stub does not match the redirect URI
                // against registered ones, and the scope need not include openid, since Tokens
                // always issues an id token.
                if (client_id != _estado.OpenId?.ClientId || string.IsNullOrEmpty(redirect_uri) || response_type != "code" || u == null)
                {
                    return ErrorOAuth("invalid_request");
                }
                var codigo = Base64Url(RandomNumberGenerator.GetBytes(32));
                // The code stays valid until it is redeemed, however long that takes, where a
                // provider usually lets codes expire after a short lifetime.
                _codigos[codigo] = new Codigo(u.Id, client_id, redirect_uri, nonce, code_challenge, code_challenge_method ?? "plain", scope, DateTime.UtcNow);
                return Results.Redirect(QueryHelpers.AddQueryString(redirect_uri, new Dictionary<string, string> { ["code"] = codigo, ["state"] = state, ["scope"] = scope }));
            });

            app.MapPost("/oidc/token", async (HttpRequest r) =>
            {
                var form = await r.ReadFormAsync();
                string clientId = form["client_id"], secreto = form["client_secret"];
                string basic = r.Headers.Authorization;
                if (basic?.StartsWith("Basic ") == true)
                {
                    var partes = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(':', 2);
                    (clientId, secreto) = (Uri.UnescapeDataString(partes[0]), Uri.UnescapeDataString(partes[1]));
                }
                if (clientId != _estado.OpenId.ClientId || (!string.IsNullOrEmpty(_estado.OpenId.ClientSecret) && secreto != _estado.OpenId.ClientSecret))
                {
                    return Results.Json(new { error = "invalid_client" }, statusCode: 401);
                }
                if (form["grant_type"] == "authorization_code")
                {
                    if (!_codigos.TryRemove((string)form["code"] ?? "", out var codigo) || codigo.ClientId != clientId || codigo.RedirectUri != form["redirect_uri"])
                    {
                        return ErrorOAuth("invalid_grant");
                    }
                    string verificador = form["code_verifier"];
                    var reto = codigo.Metodo == "S256" && verificador != null ? Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(verificador))) : verificador;
                    return codigo.CodeChallenge != null && reto != codigo.CodeChallenge ? ErrorOAuth("invalid_grant") : Results.Json(Tokens(r, codigo));
                }
                if (form["grant_type"] == "refresh_token")
                {
                    return _refrescos.TryRemove((string)form["refresh_token"] ?? "", out var codigo) && codigo.ClientId == clientId
                        ? Results.Json(Tokens(r, codigo))
                        : ErrorOAuth("invalid_grant");
                }
                return ErrorOAuth("unsupported_grant_type");
            });

            app.MapMethods("/oidc/userinfo", new[] { "GET", "POST" }, (HttpContext c) =>
            {
                if (!c.Request.Headers.Authorization.ToString().StartsWith("Bearer ") || Autenticar(c, out var error) is not Persona u)
                {
                    return Results.Json(new { error = "invalid_token" }, statusCode: 401);
                }
                return Results.Json(new Dictionary<string, object> { ["sub"] = u.Id.ToString(), ["name"] = u.NombreCompleto, ["email"] = u.Email, [ClaimUsuario] = u.Username });
            });

            // Cierra la sesión: anula los refresh tokens del usuario y vuelve a la app.
            app.MapGet("/oidc/endsession", (string id_token_hint, string post_logout_redirect_uri, string state) =>
            {
                var claims = id_token_hint == null ? null : Leer(id_token_hint, out _);
                if (claims?.GetProperty("sub").GetString() is string sub)
                {
                    foreach (var clave in _refrescos.Where(x => x.Value.UsuarioId.ToString() == sub).Select(x => x.Key).ToList())
                    {
                        _refrescos.TryRemove(clave, out _);
                    }
                }
                // The return address is used as given, where an OpenID Connect provider only
                // redirects to post-logout URIs registered for the client.
                return string.IsNullOrEmpty(post_logout_redirect_uri)
                    ? Results.Text("Sesión cerrada.")
                    : Results.Redirect(state == null ? post_logout_redirect_uri : QueryHelpers.AddQueryString(post_logout_redirect_uri, "state", state));
            });
        }
    }
}
