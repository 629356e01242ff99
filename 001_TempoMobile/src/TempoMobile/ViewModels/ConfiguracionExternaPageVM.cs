/*
 * Edits pre-login settings held by ConfiguracionService: the server URL, log sending and a reset
 * of both, and shows the app and server versions. Saving trims and checks the URL, points the web
 * client at it and asks for the version with the TIMEOUT_PRUEBA_SERVIDOR timeout. Only a reply
 * whose API is not in a break is kept; otherwise the client goes back to the stored server.
 * Toggling log sending is stored at once, while the server is stored only by Save.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Configuración previa al login: servidor (probado con api/version antes de guardarlo), envío de logs y versiones.
    /// </summary>
    public class ConfiguracionExternaPageVM : TMBaseViewModel
    {
        #region Fields

        private const int TIMEOUT_PRUEBA_SERVIDOR = 10000;

        private readonly IWebApiClient _webApiClient;
        private string _webApiServer;
        private bool _envioLogsHabilitado;
        private string _serverVersion;

        #endregion

        #region Properties

        public string WebApiServer
        {
            get => _webApiServer;
            set => SetProperty(ref _webApiServer, value);
        }

        public bool EnvioLogsHabilitado
        {
            get => _envioLogsHabilitado;
            set => SetProperty(ref _envioLogsHabilitado, value);
        }

        public string AppVersion { get; }

        public string ServerVersion
        {
            get => _serverVersion;
            set => SetProperty(ref _serverVersion, value);
        }

        public ICommand SaveCommand => new Command(async () => await SaveAsync());
        /// <summary>
        /// Writes the toggle straight to ConfiguracionService, unlike the server, which waits for
        /// Save; it reads the bound property, so it has to run after the binding has updated it.
        /// </summary>
        public ICommand HabilitarEnvioLogsChangedCommand => new Command(() => ConfiguracionService.EnvioLogsHabilitado = EnvioLogsHabilitado);
        public ICommand ResetValuesCommand => new Command(async () => await ResetValuesAsync());
        public ICommand PrivacyPolicyCommand => new Command(async () => await Navigator.PushAsync<LinkPageVM>());

        #endregion

        #region Constructor

        public ConfiguracionExternaPageVM() : base(TMSettings.Textos.CONFIGURACION, false, false)
        {
            _webApiClient = Bootstrapper.Container.Resolve<IWebApiClient>();
            // Values come from the stored settings so the page opens with what is saved; the
            // backing fields are set directly, raising no change notifications during
            // construction.
            _webApiServer = ConfiguracionService.Servidor;
            _envioLogsHabilitado = ConfiguracionService.EnvioLogsHabilitado;
            _serverVersion = VersionSettings.ApiAssemblyVersion;
            AppVersion = Bootstrapper.Container.Resolve<IAppVersionService>().GetVersion();
        }

        #endregion

        #region Methods

        private async Task SaveAsync()
        {
            // The null-conditional Trim keeps a null entry null instead of throwing.
            string servidor = WebApiServer?.Trim();
            if (!ValidatorsHelpers.IsValidURL(servidor))
            {
                ShowAlert(TMSettings.Textos.URL_SERVIDOR_INCORRECTA, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return;
            }

            WebApiVersion version = null;
            using (ShowLoading(TMSettings.Textos.COMPROBANDO_VERSION))
            {
                // The client is pointed at the candidate server before the request, so the version
                // call targets it rather than the stored one.
                _webApiClient.Init(servidor, TMSettings.Textos.ERROR_GENERAL, TMSettings.Textos.TOKEN_EXPIRED);
                try
                {
                    version = await _webApiClient.VersionClient.GetVersionConfiguracionExternaAsync(GeneralFeatures.VERSION.GetConfiguration(), TIMEOUT_PRUEBA_SERVIDOR);
                }
                catch (Exception)
                {
                    // Any exception counts as no connection, the same as a null reply.
                    version = null;
                }
            }

            // Both failures restore the client to the stored server so later calls do not go to
            // the rejected one; a null version means no connection, a break means the API is
            // unavailable.
            if (version == null || version.WebApiInBreak)
            {
                _webApiClient.Init(ConfiguracionService.Servidor, TMSettings.Textos.ERROR_GENERAL, TMSettings.Textos.TOKEN_EXPIRED);
                ShowAlert(version == null ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.WEB_API_NO_DISPONIBLE, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return;
            }

            // Stored only after a good reply; ServerVersion then shows the assembly version the
            // server reported.
            ConfiguracionService.Servidor = servidor;
            ServerVersion = version.Assembly;
            ShowAlert(TMSettings.Textos.DATOS_GUARDADOS_TEXT, TMSettings.Textos.CONFIGURACION, TMSettings.Textos.ACEPTAR);
        }

        private async Task ResetValuesAsync()
        {
            // Cancelling the confirmation leaves everything untouched.
            if (!await UserDialogs.Instance.ConfirmAsync(TMSettings.Textos.REINICIAR_VALORES_CONFIRMACION_TEXTO, TMSettings.Textos.REINICIAR_VALORES_CONFIRMACION_TITULO, TMSettings.Textos.ACEPTAR, TMSettings.Textos.CANCELAR))
            {
                return;
            }

            // Both the stored settings and the bound properties are cleared, so the page matches
            // what is saved; the web client is not re-initialised here.
            ConfiguracionService.Servidor = string.Empty;
            ConfiguracionService.EnvioLogsHabilitado = false;
            WebApiServer = string.Empty;
            EnvioLogsHabilitado = false;
            ServerVersion = string.Empty;
            ShowAlert(TMSettings.Textos.REINICIADOS_VALORES, TMSettings.Textos.CONFIGURACION, TMSettings.Textos.ACEPTAR);
        }

        #endregion
    }
}
