/*
 * Copies data received for the signed-in user into static settings classes and reads it back.
 * Localized texts, the user profile, the token, permissions, login configuration and general
 * configuration each have a method that writes properties of Textos, UsuarioSettings,
 * PermisosSettings or ConfiguracionSettings. VolcadoDeSettingsAUsuario reverses the user and token
 * writers. Below app version 2.1.4, VolcadoDeConfiguracionASettings also rewrites the login type,
 * so calling it after VolcadoDeConfiguracionDeLoginASettings overrides that result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Models;
using static TempoMobile.Core.TMSettings;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;

namespace TempoMobile.Core.Helpers
{
    public class SettingsHelpers
    {
        /// <summary>
        /// Resets, then loads. Every writable Textos property except AppSettings is blanked, the
        /// culture is stored, and each text is upserted by its Id. A text missing from the list
        /// therefore reads as empty instead of keeping an earlier culture's value.
        /// </summary>
        public static void VolcadoDeTextosASettings(IEnumerable<Texto> textos, string culture)
        {

            foreach (var property in typeof(Textos).GetRuntimeProperties())
            {
                if (property.Name == "AppSettings")
                    continue;
                // For a static property the target passed to SetValue is ignored, so passing the
                // type works. Read-only properties are left as they are.
                if (property.CanWrite)
                    property.SetValue(typeof(Textos), string.Empty);
            }

            Textos.CULTURE = culture;
            foreach (var texto in textos)
            {
                Textos.AddOrUpdateSettings(texto.Id, texto.Valor);
            }
        }

        /// <summary>
        /// Writes each user field one to one. Dates are kept as tick counts and a null
        /// PaginaInicial as -1; VolcadoDeSettingsAUsuario undoes both. A null usuario throws
        /// NullReferenceException.
        /// </summary>
        public static void VolcadoDeUsuarioASettings(Usuario usuario)
        {
            UsuarioSettings.ID = usuario.UsuarioId;
            UsuarioSettings.USERNAME = usuario.Username;
            UsuarioSettings.PASSWORD = usuario.Password;
            UsuarioSettings.EMAIL = usuario.Email;
            UsuarioSettings.IDIOMA = usuario.Idioma;
            UsuarioSettings.NOMBRE_COMPLETO = usuario.NombreCompleto;
            // Ticks carry no DateTimeKind, so the date read back has Kind Unspecified.
            UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION = usuario.FechaUltimaSincronizacion.Ticks;
            UsuarioSettings.FECHA_ULTIMO_LOGIN = usuario.FechaUltimoLogin.Ticks;
            // -1 marks null, so a real start page of -1 would read back as null.
            UsuarioSettings.PAGINA_INICIAL = usuario.PaginaInicial.HasValue ? usuario.PaginaInicial.Value : -1;
            UsuarioSettings.COMENTARIO_ESTADO = usuario.Comentario;
            UsuarioSettings.NOMBRE = usuario.Nombre;
            UsuarioSettings.CANCHANGEPASSWORD = usuario.CanChangePassword;
        }

        /// <summary>
        /// A non-null token overwrites the access and refresh tokens and their times. It replaces
        /// IdToken only when it carries one, so an earlier IdToken survives a token without it. A
        /// null token clears everything to null and DateTime.MinValue.
        /// </summary>
        public static void VolcadoDeToken(Token token)
        {
            if (token != null)
            {
                if (token.IdToken != null)
                {
                    UsuarioSettings.IDTOKEN = token.IdToken;
                }
                UsuarioSettings.ACCESSTOKEN = token?.AccessToken;
                UsuarioSettings.REFRESHTOKEN = token?.RefreshToken;
                UsuarioSettings.AUTHENTICATIONTIME = token != null ? token.AuthenticationTime : DateTime.MinValue;
                UsuarioSettings.ACCESSTOKENEXPIRATION = token != null ? token.AccessTokenExpiration : DateTime.MinValue;
                UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED = token != null ? token.RefreshTokenExpirationLimited : DateTime.MinValue;
            }
            else
            {
                UsuarioSettings.IDTOKEN = null;
                UsuarioSettings.ACCESSTOKEN = null;
                UsuarioSettings.REFRESHTOKEN = null;
                UsuarioSettings.AUTHENTICATIONTIME = DateTime.MinValue;
                UsuarioSettings.ACCESSTOKENEXPIRATION = DateTime.MinValue;
                UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Rebuilds a Usuario from the values written by VolcadoDeUsuarioASettings and
        /// VolcadoDeToken. Tick counts become DateTime values again, and -1 maps back to a null
        /// PaginaInicial.
        /// </summary>
        public static Usuario VolcadoDeSettingsAUsuario()
        {
            Usuario usuario = new Usuario
            {
                UsuarioId = UsuarioSettings.ID,
                Username = UsuarioSettings.USERNAME,
                Password = UsuarioSettings.PASSWORD,
                Email = UsuarioSettings.EMAIL,
                Idioma = UsuarioSettings.IDIOMA,
                NombreCompleto = UsuarioSettings.NOMBRE_COMPLETO,
                FechaUltimaSincronizacion = new DateTime(UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION),
                FechaUltimoLogin = new DateTime(UsuarioSettings.FECHA_ULTIMO_LOGIN),
                PaginaInicial = UsuarioSettings.PAGINA_INICIAL == -1 ? null : (int?)UsuarioSettings.PAGINA_INICIAL,
                Comentario = UsuarioSettings.COMENTARIO_ESTADO,
                Nombre = UsuarioSettings.NOMBRE,
                IdToken = UsuarioSettings.IDTOKEN,
                AccessToken = UsuarioSettings.ACCESSTOKEN,
                RefreshToken = UsuarioSettings.REFRESHTOKEN,
                AuthenticationTime = UsuarioSettings.AUTHENTICATIONTIME,
                AccessTokenExpiration = UsuarioSettings.ACCESSTOKENEXPIRATION,
                RefreshTokenExpirationLimited = UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED,
                CanChangePassword = UsuarioSettings.CANCHANGEPASSWORD
            };
            return usuario;
        }

        /// <summary>
        /// Sets every writable PermisosSettings property without PermisoDefaultValueTrueAttribute
        /// to false; properties with it keep their stored value. It then writes each known
        /// permission under its enum member's KeySettingsAttribute key.
        /// </summary>
        public static void VolcadoDePermisosASettings(List<Permiso> permisosNuevos)
        {
            foreach (var property in typeof(PermisosSettings).GetRuntimeProperties())
            {
                if (property.Name == "AppSettings")
                    continue;
                if (property.CanWrite)
                    if (property.GetCustomAttribute(typeof(PermisoDefaultValueTrueAttribute)) == null)
                    {
                        property.SetValue(typeof(PermisosSettings), false);
                    }
            }

            foreach (var permiso in permisosNuevos)
            {
                // Ids not defined in ePermisos are skipped. Valor 1 gives true; any other number,
                // such as 0 or 2, gives false.
                if (EnumExtensions.IsDefined<ePermisos>(permiso.Id))
                {
                    PermisosSettings.AddOrUpdateSettings(EnumExtensions.ConvertToEnumFromValue<ePermisos>(permiso.Id).GetAttribute<KeySettingsAttribute>().Key, permiso.Valor == 1);
                }
            }
        }

        /// <summary>
        /// Resets every login field to forms defaults and reads the login type. It then fills
        /// either the minimum sizes or the OpenID fields. Returns true when the stored login type
        /// differs from the one held before the call.
        /// </summary>
        public static bool VolcadoDeConfiguracionDeLoginASettings(List<Configuracion> configurations)
        {
            // Captured before the temporary Forms reset below, so the return value compares
            // against the previously stored type.
            var oldType = ConfiguracionSettings.TIPO_INICIO_SESION;

            ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.Forms;

            ConfiguracionSettings.USERNAME_MIN_SIZE = 1;
            ConfiguracionSettings.PASSWORD_MIN_SIZE = 1;
            ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL = string.Empty;
            ConfiguracionSettings.OPENID_CLIENT_ID = string.Empty;
            ConfiguracionSettings.OPENID_CLIENT_SECRET = string.Empty;
            ConfiguracionSettings.OPENID_CLAIM_USERNAME = string.Empty;
            ConfiguracionSettings.OPENID_SCOPE = string.Empty;
            ConfiguracionSettings.OPENID_LOAD_PROFILE = true;


            var conf_type_login = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.TipoInicioSession);
            // Convert.ToInt16 throws FormatException for non-numeric text. A missing entry means
            // Forms.
            ConfiguracionSettings.TIPO_INICIO_SESION = conf_type_login != null ? Convert.ToInt16(conf_type_login.Valor) : (int)ModoAutenticacion.Forms;

            // This branch also clears OPENID_REDIRECT_URL, which the reset above leaves untouched.
            if (ConfiguracionSettings.TIPO_INICIO_SESION == (int)ModoAutenticacion.Forms)
            {
                var confMinSizeUser = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.UsernameMinSize);
                var confMinSizePaswd = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.PasswordMinSize);

                // Convert.ToInt32 returns 0 for a null Valor and throws FormatException for
                // non-numeric text. A missing entry gives 1.
                ConfiguracionSettings.USERNAME_MIN_SIZE = confMinSizeUser != null ? Convert.ToInt32(confMinSizeUser.Valor) : 1;
                ConfiguracionSettings.PASSWORD_MIN_SIZE = confMinSizePaswd != null ? Convert.ToInt32(confMinSizePaswd.Valor) : 1;

                ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL = string.Empty;
                ConfiguracionSettings.OPENID_CLIENT_ID = string.Empty;
                ConfiguracionSettings.OPENID_CLIENT_SECRET = string.Empty;
                ConfiguracionSettings.OPENID_CLAIM_USERNAME = string.Empty;
                ConfiguracionSettings.OPENID_SCOPE = string.Empty;
                ConfiguracionSettings.OPENID_LOAD_PROFILE = true;
                ConfiguracionSettings.OPENID_REDIRECT_URL = string.Empty;
            }
            else
            {
                // Any type other than Forms is treated as OpenID. Absent entries become empty
                // strings, and the minimum sizes stay at 1.
                var confIssuerEndPoint = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDIssuerEndpointUrl);
                var confClientId = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDClientId);
                var confClientSecret = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDClientSecret);
                var confClaimUserName = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDClaimsUsername);
                var confScope = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDScope);
                var confLoadProfile = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.OpenIDLoadProfile);

                ConfiguracionSettings.USERNAME_MIN_SIZE = 1;
                ConfiguracionSettings.PASSWORD_MIN_SIZE = 1;

                ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL = confIssuerEndPoint?.Valor ?? string.Empty;
                ConfiguracionSettings.OPENID_CLIENT_ID = confClientId?.Valor ?? string.Empty;
                ConfiguracionSettings.OPENID_CLIENT_SECRET = confClientSecret?.Valor ?? string.Empty;
                ConfiguracionSettings.OPENID_CLAIM_USERNAME = confClaimUserName?.Valor ?? string.Empty;

                //0.1.3-beta - Tempo 9.0.0 - OpenId redirect URL
                var versionApi = new Version(VersionSettings.ApiAssemblyVersion);
                // ApiAssemblyVersion must parse as a Version, or the constructor throws. From
                // 9.0.0 on, the default scope omits the username claim and a fixed callback
                // redirect is stored; below it the redirect is null.
                if(versionApi >= new Version(9, 0, 0))
                {
                    ConfiguracionSettings.OPENID_SCOPE = confScope?.Valor ?? "openid offline_access ";
                    ConfiguracionSettings.OPENID_REDIRECT_URL = "com.obtavan.tempomobile://callback";
                }
                else
                {
                    // ?? binds looser than +, so the claim is appended only to the default. With
                    // no scope entry and claim upn, the scope becomes "openid offline_access upn";
                    // a configured scope is used as is.
                    ConfiguracionSettings.OPENID_SCOPE = confScope?.Valor ?? "openid offline_access " + ConfiguracionSettings.OPENID_CLAIM_USERNAME;
                    ConfiguracionSettings.OPENID_REDIRECT_URL = null;
                }

                // Only a value equal to "true", ignoring case, enables profile loading. Without
                // the entry it stays true from the reset.
                if (confLoadProfile != null)
                    ConfiguracionSettings.OPENID_LOAD_PROFILE = confLoadProfile.Valor.ToLower() == "true";
            }

            return oldType != ConfiguracionSettings.TIPO_INICIO_SESION;
        }

        /// <summary>
        /// Resets the three feature flags to false and sets each one only from an entry whose Valor
        /// parses as a bool. The privacy policy flag is true for any entry with a non-empty value.
        /// Below app version 2.1.4, the login type and minimum sizes are forced back to forms
        /// defaults.
        /// </summary>
        public static void VolcadoDeConfiguracionASettings(List<Configuracion> configurations)
        {
            // Bootstrapper.Container must already hold an IAppVersionService, since Autofac's
            // Resolve throws otherwise. A version string that is not a valid Version makes the
            // constructor throw.
            var assemblyVersion = new Version(Bootstrapper.Container.Resolve<IAppVersionService>().GetVersion());
            var compareVersion = new Version("2.1.4");

            ConfiguracionSettings.ACCESO_TAREAS = false;
            ConfiguracionSettings.SENTIDO_PASO_OBLIGADO = false;
            ConfiguracionSettings.ELIMINACION_PETICION = false;

            // Versions compare component by component. 2.1.3 is below 2.1.4 and gets the reset;
            // 2.1.4 and 2.10.0 do not.
            if (assemblyVersion < compareVersion)
            {
                ConfiguracionSettings.TIPO_INICIO_SESION = (int)ModoAutenticacion.Forms;
                ConfiguracionSettings.USERNAME_MIN_SIZE = 1;
                ConfiguracionSettings.PASSWORD_MIN_SIZE = 1;
            }

            var confTareasActivado = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.AccesoTareas);
            var confSentidoPasoObligado = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.SentidoPasoObligado);
            var confEliminacionPeticion = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.EliminacionPeticion);
            var confMostrarPoliticaPrivacidad = configurations.FirstOrDefault(c => c.Id == (int)eParametroConfiguracion.EnablePrivacyPolicies);

            // TryParse guards Convert.ToBoolean, which would throw on text such as "1". Such a
            // value leaves the flag false.
            if (confTareasActivado != null && bool.TryParse(confTareasActivado.Valor, out var tareasActivadoParser))
            {
                ConfiguracionSettings.ACCESO_TAREAS = Convert.ToBoolean(confTareasActivado.Valor);
            }
            if (confSentidoPasoObligado != null && bool.TryParse(confSentidoPasoObligado.Valor, out var sentidoPasoParser))
            {
                ConfiguracionSettings.SENTIDO_PASO_OBLIGADO = Convert.ToBoolean(confSentidoPasoObligado.Valor);
            }
            if (confEliminacionPeticion != null && bool.TryParse(confEliminacionPeticion.Valor, out var eliminacionParser))
            {
                ConfiguracionSettings.ELIMINACION_PETICION = Convert.ToBoolean(confEliminacionPeticion.Valor);
            }
            ConfiguracionSettings.HABILITAR_POLITICAS_PRIVACIDAD = confMostrarPoliticaPrivacidad != null && !string.IsNullOrEmpty(confMostrarPoliticaPrivacidad.Valor);
        }
    }
}
