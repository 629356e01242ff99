/*
 * Fetches a document from the account service when the page first appears, saves it as a PDF and
 * opens it, while StateMessage reports each stage to the view. OnAppearingAsync sets the title,
 * requests the downloads write permission and runs the download, in that order, then sets
 * _skipInitData so the next appearance skips them. That next appearance clears the flag again, so
 * the full load runs on alternate appearances. HandleOnResume reads the same flag to show the
 * opened text. Services are resolved from the Autofac container in the constructor.
 */
using FenveRix.Bootstrapping;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.ViewModels.Base;
using Xamarin.Forms;
using Autofac;
using FenveRix.Helpers;
using System.Windows.Input;
using TempoMobile.Core.PermisosDispositivo;

namespace TempoMobile.ViewModels
{
    public class LinkPageVM : BaseViewModelWithValidation
    {
        private IConfiguracionService _configuracionService;
        /// <summary>
        /// True from the appearance that loaded the document until the following appearance; read
        /// by OnAppearingAsync and HandleOnResume.
        /// </summary>
        private bool _skipInitData;
        private IRecursosService _recursosService;
        public Command isSharedDeviceChangedCommand;
        public const string RUTA_NAME = "RutaChange";
        private IWebClientCaller _webClientCaller;
        private IAccountService _accountService;
        private IImageHelper _imageHelper;
        public ICommand SaveCommand { get; private set; }
        private bool _permisoEscrituraDownloadsSolicitado;

        private bool escrituraDownloadsStatus;

        private string stateMessage;
        public string StateMessage
        {
            get { return this.stateMessage; }
            set { this.SetProperty(ref this.stateMessage, value); }
        }

        public LinkPageVM() : base(multipleSubmit: false, checkForDevicePermissions: true)
        {
            _configuracionService = Bootstrapper.Container.Resolve<IConfiguracionService>();
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            _accountService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAccountService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            if (!_skipInitData)
            {
                InitData();
                await SolicitarPermisoEscrituraDownloads();
                await CargarDocumentoAsync();
                // Set only after the open call returns, so the next appearance is treated as a
                // return from the opened document.
                _skipInitData = true;
            }
            else
            {
                // Only iOS gets the opened text here; other platforms keep their last message.
                if(Device.RuntimePlatform == Device.iOS)
                {
                    StateMessage = TMSettings.Textos.INFO_LINK_OPENED;
                }
                _skipInitData = false;
            }
        }

        private async Task SolicitarPermisoEscrituraDownloads()
        {
            // Skipped for users who are not authenticated; the granted result is stored in
            // escrituraDownloadsStatus.
            if (TMSettings.UsuarioSettings.AUTENTICADO && !this._permisoEscrituraDownloadsSolicitado)
            {
                escrituraDownloadsStatus = await DevicePermissionsManager.GrantPermissionsAsync<SMPermisoLecturaEscritura>();
            }
        }

        protected async Task CargarDocumentoAsync()
        {
            StateMessage = TMSettings.Textos.INFO_LINK_DOWNLOAD;
            WebClientResult<byte[]> documentoResult = null;

            // ExecuteAction yields a result carrying either the bytes or a WebApiException; the
            // branches below handle bytes, a reported API error, and neither.
            documentoResult = await _webClientCaller.ExecuteAction<byte[]>(() => _accountService.SolicitarCustomLink());
            if (documentoResult.Result != null)
            {
                StateMessage = TMSettings.Textos.INFO_LINK_OPENING;
                // The file name is the LINK text with ".pdf" appended, so a LINK text of Link
                // gives Link.pdf.
                await _imageHelper.SaveAndOpen(string.Format(TMSettings.Textos.LINK + "{0}", ".pdf"), documentoResult.Result);
            }
            else if(documentoResult.WebApiException != null)
            {
                // The exception message is used as a key into the text settings to get the wording
                // shown to the user.
                var message = TMSettings.Textos.GetTextosSettingsValue(documentoResult.WebApiException.Message);
                ShowAlert(message, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                // Appended rather than assigned, so the download message stays visible above the
                // error.
                StateMessage += System.Environment.NewLine +  message;
            }
            else
            {
                ShowAlert(TMSettings.Textos.ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                StateMessage += System.Environment.NewLine + TMSettings.Textos.ERROR_OBTENIENDO_POLITICAS_PRIVACIDAD;
            }
        }

        /// <summary>
        /// Only refreshes the title on resume and does not download again.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            InitData();
        }

        protected override void HandleOnResume(object sender, System.EventArgs e)
        {
            if(_skipInitData)
            {
                StateMessage = TMSettings.Textos.INFO_LINK_OPENED;
            }
        }

        private void InitData()
        {
            Title = TMSettings.Textos.LINK;
        }

        /// <summary>
        /// No validation rules apply to this page.
        /// </summary>
        public override void Validate()
        {
        }
    }
}
