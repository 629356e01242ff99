/*
 * Loads the user's profile and photo when the page starts, lets the user change username, e-mail,
 * state text, language, start page, password and photo through child pages, most of which report
 * back by events, and saves the profile, then the photo if it changed. Language and start page
 * keep their codes in private fields and show names in bound properties. The photo keeps a pending
 * MediaFile and a delete flag until Save, and Undo restores the loaded image.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Media.Abstractions;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Perfil personal: usuario, e-mail, estado, idioma, página inicial, contraseña y foto.
    /// </summary>
    public class PerfilPersonalPageVM : BaseViewModelWithValidation
    {
        #region Fields

        /// <summary>
        /// Stays null if loading fails, and OnStart then returns early, leaving every bound
        /// property at its default.
        /// </summary>
        private Usuario _usuario;
        private MediaFile _imagen;
        /// <summary>
        /// Set when the picker returns no image; SaveAsync passes it to GuardarImagenPerfilAsync,
        /// and it is only set while _imagen is null.
        /// </summary>
        private bool _borrarImagen;
        private string _idioma;
        private int? _paginaInicial;

        private string _nombreUsuario;
        private string _username;
        private string _userMail;
        private string _estado;
        private string _languageName;
        private string _paginaInicialValue;
        private ImageSource _userImage;
        private bool _undoVisibility;

        #endregion

        #region Properties

        public string SaveLabel => TMSettings.Textos.GUARDAR;
        public string EstadoLabel => TMSettings.Textos.ESTADO;
        public string UsernameLabel => TMSettings.Textos.NOMBRE_USUARIO;
        public string UserMailLabel => TMSettings.Textos.EMAIL;
        public string LanguageLabel => TMSettings.Textos.IDIOMA;
        public string ChangePasswordLabel => TMSettings.Textos.CAMBIAR_PASSWORD;
        public string PaginaInicialLabel => TMSettings.Textos.PAGINA_INICIAL;
        public string UserJob => TMSettings.UsuarioSettings.NOMBRE;

        public string NombreUsuario { get => _nombreUsuario; set => SetProperty(ref _nombreUsuario, value); }
        public string Username { get => _username; set => SetProperty(ref _username, value); }
        public string UserMail { get => _userMail; set => SetProperty(ref _userMail, value); }
        public string Estado { get => _estado; set => SetProperty(ref _estado, value); }
        public string LanguageName { get => _languageName; set => SetProperty(ref _languageName, value); }
        public string PaginaInicialValue { get => _paginaInicialValue; set => SetProperty(ref _paginaInicialValue, value); }
        public ImageSource UserImage { get => _userImage; set => SetProperty(ref _userImage, value); }
        public bool UndoVisibility { get => _undoVisibility; set => SetProperty(ref _undoVisibility, value); }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());

        /// <summary>
        /// The editor starts with the current state and writes back through its event, which
        /// EditorPageVM raises when that page disappears.
        /// </summary>
        public ICommand ChangeStateCommand => new Command(async () => await Navigator.PushAsync<EditorPageVM>(vm =>
        {
            vm.Text = Estado;
            vm.OnTextEditorChanged += (sender, text) => Estado = text;
        }));

        public ICommand ChangeLanguageCommand => new Command(async () => await Navigator.PushAsync<SelectorIdiomaVM>(vm =>
            vm.OnSelectedItem += (sender, idioma) =>
            {
                // The culture code is kept for saving and only the name is shown; nothing is
                // stored until SaveAsync.
                _idioma = idioma.Cultura;
                LanguageName = idioma.Nombre;
            }));

        public ICommand ChangePaginaInicialCommand => new Command(async () => await Navigator.PushAsync<SelectorPaginaInicialVM>(vm =>
            vm.OnSelectedItem += (sender, menu) =>
            {
                // The menu enum is kept as its int value, which is what GuardarPerfilAsync
                // receives.
                _paginaInicial = (int)menu.eMenu;
                PaginaInicialValue = menu.Nombre;
            }));

        public ICommand ChangePasswordCoomand => new Command(async () => await Navigator.PushAsync<ChangePasswordPageVM>());

        public ICommand PickPhotoCommand => new Command(async () => await Navigator.PushAsync<SelectorImagenPageVM>(vm =>
        {
            vm.ImagenMediaFile = _imagen;
            vm.OnImageSelected += (sender, media) =>
            {
                _imagen = media;
                // A null pick means removal: the flag is set and the preview cleared; Undo becomes
                // visible in both cases.
                _borrarImagen = media == null;
                UserImage = media == null ? null : ImageSource.FromStream(() => media.GetStream());
                UndoVisibility = true;
            };
        }));

        public ICommand UndoPhotoCommand => new Command(() =>
        {
            // Drops any pending change and shows the image loaded from the server again, or none
            // if there was none.
            _imagen = null;
            _borrarImagen = false;
            // A new MemoryStream is built on each load, so the same byte array can back the image
            // repeatedly.
            UserImage = _usuario?.Imagen == null ? null : ImageSource.FromStream(() => new MemoryStream(_usuario.Imagen));
            UndoVisibility = false;
        });

        #endregion

        #region Constructor

        public PerfilPersonalPageVM() : base(TMSettings.Textos.PERFIL_PERSONAL)
        {
        }

        #endregion

        #region Methods

        public override void Validate()
        {
            Errors.Clear();
            // Los límites de AccountService.ValidarPerfilAActualizar: 256 caracteres desde la API 9.0, 320 antes.
            var maxLength = ValidatorsHelpers.IsRequiredFromVersion9() ? Usuario.USERNAME_MAX_LENGTH : 320;
            // Bounds are inclusive: a name of exactly USERNAME_MIN_SIZE or maxLength characters
            // passes.
            if (string.IsNullOrEmpty(Username) || Username.Length < TMSettings.ConfiguracionSettings.USERNAME_MIN_SIZE || Username.Length > maxLength)
            {
                Errors.Add(TMSettings.Textos.USUARIO_LONGITUD_NO_PERMITIDA);
            }
            // E-mail is optional; when present, its length is checked first and its format only
            // when the length passes, so at most one e-mail error is added.
            if (!string.IsNullOrEmpty(UserMail))
            {
                if (UserMail.Length > (ValidatorsHelpers.IsRequiredFromVersion9() ? Usuario.EMAIL_MAX_LENGTH : 320))
                {
                    Errors.Add(TMSettings.Textos.EMAIL_LONGITUD_NO_PERMITIDA);
                }
                else if (!ValidatorsHelpers.IsValidEmail(UserMail))
                {
                    Errors.Add(TMSettings.Textos.EMAIL_FORMATO_INCORRECTO);
                }
            }
            // Errors accumulate across fields, but SaveAsync shows only the first.
            if (!string.IsNullOrEmpty(Estado) && Estado.Length > Usuario.COMENTARIO_ESTADO_MAX_LENGTH)
            {
                Errors.Add(TMSettings.Textos.COMENTARIO_ESTADO_LONGITUD_NO_PERMITIDA);
            }
            IsValid = !Errors.Any();
        }

        protected override async Task OnStart()
        {
            await base.OnStart();

            _usuario = await AccountService.SolicitarPerfilAsync();
            if (_usuario == null)
            {
                return;
            }
            // The photo is fetched separately and kept on the Usuario, where UndoPhotoCommand
            // reads it.
            _usuario.Imagen = await AccountService.SolicitarImagenPerfilAsync();

            NombreUsuario = _usuario.NombreCompleto;
            Username = _usuario.Username;
            UserMail = _usuario.Email;
            Estado = _usuario.Comentario;
            _idioma = _usuario.Idioma;
            _paginaInicial = _usuario.PaginaInicial;
            // If the code is not in the list from RecursosService, the raw culture code is shown
            // as its name.
            LanguageName = (await RecursosService.ObtenerIdiomasAsync()).FirstOrDefault(idioma => idioma.Cultura == _idioma)?.Nombre ?? _idioma;
            PaginaInicialValue = _paginaInicial.HasValue ? new Models.eMenuTMModel((Core.Enumerations.eMenuTM)_paginaInicial.Value).Nombre : null;
            // Running Undo here sets the preview from the loaded photo and hides the undo button,
            // so loading and undoing share one path.
            UndoPhotoCommand.Execute(null);
        }

        private async Task SaveAsync()
        {
            Validate();
            if (!IsValid)
            {
                ShowAlert(Errors.First(), TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return;
            }

            using (ShowLoading(TMSettings.Textos.GUARDANDO_DATOS_PERFIL))
            {
                var result = await AccountService.GuardarPerfilAsync(Username, UserMail, _idioma, Estado, _paginaInicial);
                // The photo is sent only if the profile save succeeded and there is a change; it
                // uses result.Result from the profile call, and its outcome replaces the overall
                // Success.
                if (result.Success && (_imagen != null || _borrarImagen))
                {
                    var imagenResult = await AccountService.GuardarImagenPerfilAsync(result.Result, _imagen, _borrarImagen);
                    result.Success = imagenResult.Success;
                }

                if (!result.Success)
                {
                    // Unauthorized failures get no alert; the loading indicator is disposed on
                    // leaving the using block, this return included.
                    if (result.WebApiException == null || !result.WebApiException.IsUnauthorized)
                    {
                        ShowAlert(result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.ERROR_GENERAL, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                    }
                    return;
                }
            }

            UndoVisibility = false;
            // Runs only on success and outside the loading block, so the indicator is already
            // closed.
            await UpdateUI(reloadImage: true);
            ShowAlert(TMSettings.Textos.DATOS_GUARDADOS_TEXT, TMSettings.Textos.PERFIL_PERSONAL, TMSettings.Textos.ACEPTAR);
        }

        #endregion
    }
}
