/*
 * Wraps the web API's login and profile calls for the signed-in user. Each request goes through
 * the web client caller, whose result carries Success, Result and WebApiException. Login, profile
 * fetch, profile save and password change pass their data on to Identity.Instance.Service only
 * after the server call succeeded, so the local copy changes only once the server has accepted the
 * change. Several methods send failures that carry an exception to CrashReport instead of
 * throwing, while SolicitarCustomLink rethrows. The user id and tokens are read from
 * UsuarioSettings, which must already hold the signed-in user before the profile methods run.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using AutoMapper;
using Plugin.Media.Abstractions;
using FenveRix.Helpers;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;

namespace TempoMobile.Core.Services
{
    public class AccountService : IAccountService
    {
        private const int NUMERO_MAXIMO_USUARIOS_EN_BBDD = 10;

        private IWebApiClient _webApiClient;
        private IImageHelper _imageHelper;
        private IConfiguracionRepository _configuracionRepository;
        private IWebClientCaller _webClientCaller;
        private IOpendIDService opendIDService;

        public AccountService(IWebApiClient webApiClient,
                              IImageHelper imageHelper,
                              IConfiguracionRepository configuracionRepository,
                              IWebClientCaller webClientCaller,
                              IOpendIDService opendIDService)
        {
            _webApiClient = webApiClient;
            _imageHelper = imageHelper;

            _webClientCaller = webClientCaller;
            _configuracionRepository = configuracionRepository;
            this.opendIDService = opendIDService;
        }

        public async Task<WebClientResult> LoginAsync(string username, string password, bool canChangePassword)
        {
            var response = await _webClientCaller.ExecuteAction(() => _webApiClient.LoginClient.LoginAsync(username, password));

            // Both flags are set only on success, so a failed login leaves their previous values
            // in place.
            if (response.Success)
            {
                UsuarioSettings.CONECTADO = true;
                UsuarioSettings.AUTENTICADO = true;
                // The password is copied into the server result before mapping so that the Usuario
                // handed to storage keeps it.
                response.Result.Password = password;

                var usuario = Mapper.Map<Usuario>(response.Result);
                // This flag comes from the caller, not from the server response.
                usuario.CanChangePassword = canChangePassword;

                // Se guarda en la base de datos
                await Identity.Instance.Service.GuardarUsuarioActualizandoFechaLogin(usuario);
            }

            // The raw response is returned on failure too, so the caller can inspect Success and
            // the exception.
            return response;
        }

        public async Task LogoutAsync()
        {
            var response =  await _webClientCaller.ExecuteAction(() => _webApiClient.LoginClient.LogoutAsync());
            // Only failures that carry an exception are reported. The local logout below runs
            // whether or not the server call succeeded.
            if (!response.Success && response.WebApiException != null)
            {
                CrashReport.Instance.Send(response.WebApiException);
            }

            // Se borra de la base de datos
            await Identity.Instance.Service.LogoutUsuarioConectado();
        }

        public async Task<WebClient.PCL.Models.Usuario> SolicitarPerfilAsync()
        {
            var response = await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.GetPerfil(UsuarioSettings.ID));
            if (response.Success)
            {
                // These local values are copied into the server profile before mapping, so saving
                // it does not overwrite them with the server's values.
                response.Result.Password = UsuarioSettings.PASSWORD; // para poder guardarlo en BBDD
                // The dates are stored as ticks, so the default 0 becomes DateTime.MinValue.
                response.Result.FechaUltimoLogin = new DateTime(UsuarioSettings.FECHA_ULTIMO_LOGIN);
                response.Result.FechaUltimaSincronizacion = new DateTime(UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION);
                // -1 is the settings default for "no page" and becomes null. For example, 3 stays
                // 3.
                response.Result.PaginaInicial = (UsuarioSettings.PAGINA_INICIAL == -1) ? null : (int?)UsuarioSettings.PAGINA_INICIAL;

                var usuario = Mapper.Map<Usuario>(response.Result);
                // The token fields are not part of the server profile, so they are copied from
                // settings onto the mapped user.
                usuario.IdToken = UsuarioSettings.IDTOKEN;
                usuario.RefreshToken = UsuarioSettings.REFRESHTOKEN;
                usuario.AuthenticationTime = UsuarioSettings.AUTHENTICATIONTIME;
                usuario.AccessTokenExpiration = UsuarioSettings.ACCESSTOKENEXPIRATION;
                usuario.RefreshTokenExpirationLimited = UsuarioSettings.REFRESHTOKENEXPIRATIONLIMITED;
                usuario.AccessToken = UsuarioSettings.ACCESSTOKEN;
                usuario.CanChangePassword = UsuarioSettings.CANCHANGEPASSWORD;
                await Identity.Instance.Service.GuardarUsuario(usuario);
            }
            else if(response.WebApiException?.IsUnauthorized == false)
            {
                CrashReport.Instance.Send(response.WebApiException);
            }
           

            // Result is returned even on failure, so callers get whatever Result the failed
            // response holds.
            return response.Result;
        }

        public async Task<byte[]> SolicitarImagenPerfilAsync()
        {
            var response = await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.GetImagen(UsuarioSettings.ID));
            // Same reporting rule as logout; the bytes in Result are returned either way.
            if (!response.Success && response.WebApiException != null)
            {
                CrashReport.Instance.Send(response.WebApiException);
            }
            return response.Result;
        }

        public async Task<byte[]> SolicitarCustomLink()
        {
            var response = await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.CustomLink());
            // Any exception is rethrown without checking Success, unlike the other request
            // methods.
            if (response.WebApiException != null)
            {
                throw response.WebApiException;
            }

            return response.Result;
        }

        public async Task<WebClientResult<WebClient.PCL.Models.Usuario>> GuardarPerfilAsync(string username, 
                                                                            string email, 
                                                                            string idioma, 
                                                                            string comentarioEstado,
                                                                            int? paginaInicial)
        {
            // Validation throws before any request is made, so invalid input never reaches the
            // server.
            ValidarPerfilAActualizar(username, email, idioma, comentarioEstado);

            // The model holds only the user id and these fields; anything else keeps the model's
            // defaults.
            var perfilActualizado = ActualizarPerfilModel(username, email, idioma, comentarioEstado, paginaInicial);

            var response = await GuardarPerfilAsync(perfilActualizado);

            if (response.Success)
            {
                // The status comment is not passed to the local edit; only username, email,
                // language and start page are.
                await Identity.Instance.Service.EditarDatosDelUsuarioConectado(username, email, idioma, paginaInicial);
            }

            // The sent model is returned together with the server response.
            return new WebClientResult<WebClient.PCL.Models.Usuario>(perfilActualizado, response);
        }

        public async Task<WebClientResult> GuardarImagenPerfilAsync(WebClient.PCL.Models.Usuario usuario, MediaFile imagenMediaFile, bool borrarImagen = false)
        {
            WebClientResult response = null;
            // Deletion takes precedence over any supplied file.
            if (borrarImagen)
            {
                response = await BorrarImagenPerfilAsync(usuario.UsuarioId);
            }
            else if (imagenMediaFile != null)
            {
                var imagen = _imageHelper.ObtenerBytes(imagenMediaFile);
                // The resized bytes are what get uploaded, while usuario.Imagen below receives the
                // original bytes.
                var imagenRedimensionada = await _imageHelper.Redimensionar(imagen, 150);
                response = await GuardarImagenPerfilAsync(usuario.UsuarioId, imagenRedimensionada);

                if (response.Success)
                {
                    if (response.WebApiException?.HttpStatusCode != HttpStatusCode.Forbidden || 
                        response.WebApiException?.HttpStatusCode != HttpStatusCode.BadRequest) // para error de login, usuario no activo, etc..
                    {
                        usuario.Imagen = imagen;
                    }
                }
            }

            // With neither deletion nor a file, nothing is sent and a successful result is
            // returned.
            if(response == null)
            {
                response = new WebClientResult();
                response.Success = true; // en vez de hacer el return aquí directamente porque debemos hacer el done/error del service
            }

            return response;
        }

        public async Task<WebClientResult> CambiarPasswordAsync(string password)
        {
            // The length check throws before any request, so the server and local storage stay
            // unchanged.
            if(!ValidarLongitudPassword(password))
            {
                throw new ArgumentException(nameof(password), "El password debe tener entre 6 y 20 caracteres.");
            }

            // Only the id and the new password are set on the model sent to the server.
            var perfilActualizado = ObtenerPerfilParaModificacionDePassword(password);

            var response = await GuardarPerfilAsync(perfilActualizado);

            // The locally stored password changes only once the server has accepted it.
            if (response.Success)
            {
                // Se guarda en la base de datos
                await Identity.Instance.Service.EditarContraseñaDelUsuarioConectado(password);
            }

            return response;
        }

        public bool ValidarLongitudPassword(string password)
        {
            var passwordMinLength = ConfiguracionSettings.PASSWORD_MIN_SIZE;
            // The minimum comes from configuration and the maximum is fixed at 20. With a minimum
            // of 6, "abc" fails, 6 to 20 characters pass and 21 fail. Null or empty always fails.
            return !string.IsNullOrEmpty(password) && password.Length >= passwordMinLength && password.Length <= 20;
        }

        private void ValidarPerfilAActualizar(string username, string email, string idioma, string comentarioEstado)
        {
            var usernameMinLength = ConfiguracionSettings.USERNAME_MIN_SIZE;
            var usernameMaxLength = 256;
            var emailMaxLength = 256;

            // new Version throws if ApiAssemblyVersion is not a valid version string.
            var apiVersion = new Version(VersionSettings.ApiAssemblyVersion);
            var apiBound = new Version("9.0.0");
            // APIs below 9.0.0 allow 320 characters instead of 256. For example, "8.5.0" gives 320
            // and "9.0.0" gives 256.
            if (apiVersion < apiBound)
            {
                usernameMaxLength = 320;
                emailMaxLength = 320;
            }

            // An empty username also throws ArgumentNullException, not the range error.
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }
            else if (username.Length < usernameMinLength || username.Length > usernameMaxLength)
            {
                throw new ArgumentOutOfRangeException(nameof(username), $"El nombre de usuario debe tener entre {usernameMinLength} y {usernameMaxLength} caracteres.");
            }

            // Email is optional. When present, its length is checked before its format.
            if (!string.IsNullOrEmpty(email))
            {
                if (email.Length > emailMaxLength)
                {
                    throw new ArgumentOutOfRangeException(nameof(email), $"El email no puede tener más de {emailMaxLength} caracteres.");
                }

                if (!ValidatorsHelpers.IsValidEmail(email))
                {
                    throw new ArgumentException(nameof(email), "Formato de email no válido");
                }
            }

            if (string.IsNullOrEmpty(idioma))
            {
                throw new ArgumentNullException(nameof(idioma));
            }

            // The status comment is optional and may have at most 140 characters.
            if (!string.IsNullOrEmpty(comentarioEstado) && comentarioEstado.Length > 140)
            {
                throw new ArgumentOutOfRangeException(nameof(comentarioEstado), "El comentario de estado no puede tener más de 140 caracteres");
            }
        }

        private WebClient.PCL.Models.Usuario ActualizarPerfilModel(string username,
                                                                 string email,
                                                                 string idioma,
                                                                 string comentarioEstado,
                                                                 int? paginaInicial)
        {
            return new WebClient.PCL.Models.Usuario()
            {
                UsuarioId = UsuarioSettings.ID,
                Username = username,
                Email = email,
                Idioma = idioma,
                Comentario = comentarioEstado,
                PaginaInicial = paginaInicial
            };
        }

        private WebClient.PCL.Models.Usuario ObtenerPerfilParaModificacionDePassword(string password)
        {
            var perfil = new WebClient.PCL.Models.Usuario();
            perfil.UsuarioId = UsuarioSettings.ID;
            perfil.Password = password;

            return perfil;
        }

        private async Task<WebClientResult> GuardarPerfilAsync(WebClient.PCL.Models.Usuario perfil)
        {
            // Both profile saves and password changes go through this PUT, with whatever fields
            // the model carries.
            var response =  await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.PutPerfil(perfil));

            if (!response.Success && response.WebApiException != null)
            {
                CrashReport.Instance.Send(response.WebApiException);
            }

            return response;
        }

        private async Task<WebClientResult> GuardarImagenPerfilAsync(int usuarioId, byte[] imagen)
        {
            WebClientResult response = null;

            if (imagen != null)
            {
                // Exceptions from the upload are reported and turned into a failed result instead
                // of reaching the caller.
                try
                {
                    response = await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.PostImagen(usuarioId, imagen));
                }
                catch(Exception ex)
                {
                    CrashReport.Instance.Send(ex);
                    response = new WebClientResult() { Success = false };
                }
            }
            else
            {
                // A null image counts as success without sending anything.
                response = new WebClientResult<WebClient.PCL.Models.Usuario>() { Success = true }; // en vez de hacer el return aquí directamente porque debemos hacer el done/error del service
            }

            return response;
        }

        private async Task<WebClientResult> BorrarImagenPerfilAsync(int usuarioId)
        {
            WebClientResult response = null;

            // As with the upload, an exception is reported and becomes a failed result.
            try
            {
                response = await _webClientCaller.ExecuteAction(() => _webApiClient.PerfilesClient.DeleteImagen(usuarioId));
            }
            catch (Exception ex)
            {
                CrashReport.Instance.Send(ex);
                response = new WebClientResult() { Success = false };
            }

            return response;
        }
    }
}
