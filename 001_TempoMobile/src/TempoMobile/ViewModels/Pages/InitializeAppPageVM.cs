/*
 * Startup view model that decides whether the app opens on its main page or its login page.
 * OnStart initializes the web API client with the configured server and the error texts.
 * OnAppearingAsync checks the server's version, loads the server configuration if the API is new
 * enough, and routes to a page. CheckWebApiVersion shows a loading dialog, stores the version and
 * break state in VersionSettings, and keeps the dialog up for at least one second using the shared
 * _completedSecond flag. All dependencies come from the bootstrapper container in the constructor.
 */
using Acr.UserDialogs;
using Autofac;
using System;
using System.Net;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Helpers;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using TMSettings = TempoMobile.Core.TMSettings;

namespace TempoMobile.ViewModels
{
    public class InitializeAppPageVM : FenveRix.ViewModels.ViewModelBase
    {
        private readonly IWebApiClient _webApiClient;
        private readonly IConfiguracionService _configuracionService;
        private readonly IWebClientCaller _webClientCaller;
        private readonly IConfigService _configService;
        /// <summary>
        /// Set by the one-second timer started in CheckWebApiVersion, which waits on it before
        /// closing the loading dialog.
        /// </summary>
        bool _completedSecond = false;

        public InitializeAppPageVM()
        {
            _webApiClient = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IWebApiClient>();
            _configuracionService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IConfiguracionService>();
            _webClientCaller = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IWebClientCaller>();
            _configService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IConfigService>();
        }

        protected override async Task OnStart()
        {
            await base.OnStart();

            // Falls back to a built-in Spanish message when the TOKEN_EXPIRED text is empty or
            // missing.
            string expiredMessageTextToReplace = string.IsNullOrEmpty(TMSettings.Textos.TOKEN_EXPIRED)
                ? "El acceso a la aplicación ha caducado. Por favor, vuelve a loguinarse" : TMSettings.Textos.TOKEN_EXPIRED;
            _webApiClient.Init(_configuracionService.Servidor, TMSettings.Textos.ERROR_GENERAL, expiredMessageTextToReplace);
        }

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            bool available = false;

            // With no server configured, no version check runs, available stays false, and the
            // user is sent to the login page.
            if (!string.IsNullOrEmpty(_configuracionService.Servidor))
            {
                available = await CheckWebApiVersion();
            }

            bool settedExpirationTime = false;
            if (available && new Version(VersionSettings.ApiAssemblyVersion) >= 
                new Version(2, 1, 4))
            {
                var configuracionResult = await _configService.GetConfiguracionAsync();
                // Key reports whether an expiration time was set. When it is true, the user goes
                // to the login page even if already authenticated.
                settedExpirationTime = configuracionResult.Key;
                if (!configuracionResult.Value.Success)
                {
                    available = false;
                    var message = configuracionResult.Value.NoServerConnectivity
                                ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET;
                    ShowAlert(new AlertConfig
                    {
                        Message = message,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    });
                }
            }

            // The main page needs three things: an authenticated user, a reachable and compatible
            // API, and no expiration time set by the configuration call.
            if (TMSettings.UsuarioSettings.AUTENTICADO && available && !settedExpirationTime)
            {
                if (TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == (short)Core.Enumerations.ModoAutenticacion.OpenID)
                {
                    FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<ITokenStore>().InitToken();  // asi nos evitamos que el usuario tenga que volver a ingresar sus credenciales
                }
                ((TempoMobileApp)AppInitializer.Instance.Application).SetMainPage();
            }
            else
            {
                // Clears the authentication flag so the login page starts from an unauthenticated
                // state.
                TMSettings.UsuarioSettings.AUTENTICADO = false;
                ((TempoMobileApp)AppInitializer.Instance.Application).SetLoginPage();
            }
        }



        private async Task<bool> CheckWebApiVersion()
        {
            bool available = true;

            // The callback returns false, so the timer fires only once.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                _completedSecond = true;
                return false;
            });
            string errorMessage = null;
            using (UserDialogs.Instance.Loading(TMSettings.Textos.COMPROBANDO_VERSION))
            {
                var versionResult = await _webClientCaller
                                            .ExecuteAction<WebApiVersion>(
                                                    () => _webApiClient.VersionClient.GetVersionAsync());

                if (versionResult.Success)
                {
                    var fullVersion = versionResult.Result;

                    if (fullVersion.WebApiInBreak)
                    {
                        available = false;
                        VersionSettings.Break = true;
                        VersionSettings.ApiAssemblyVersion = "0.0.0.0";
                    }
                    else
                    {
                        VersionSettings.ApiAssemblyVersion = fullVersion.Assembly;

                        // The server counts as available only if its API version supports every
                        // listed feature, and Break is set to the opposite.
                        available = FeaturesHelper.AvailableFeature(fullVersion.Api,
                                                GeneralFeatures.versionCheck,
                                                LoginFeatures.checkLP,
                                                LoginFeatures.customLink);

                        VersionSettings.Break = !available;
                    }
                }
                else if (versionResult.WebApiException != null && versionResult.WebApiException.HttpStatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    // This branch handles only HTTP 503. Any other failure leaves available true
                    // and leaves VersionSettings unchanged.
                    available = false;
                    VersionSettings.Break = false;
                    VersionSettings.ApiAssemblyVersion = "0.0.0.0";
                    errorMessage = TMSettings.Textos.SIN_CONEXION_SERVIDOR;
                }

                // Polls every 100 ms until the timer has fired, so the loading dialog stays
                // visible for at least one second.
                while (!_completedSecond)
                {
                    await Task.Delay(100);
                }
            }

            // A break replaces any message set earlier with the API-unavailable text.
            if (VersionSettings.Break)
            {
                errorMessage = TMSettings.Textos.WEB_API_NO_DISPONIBLE;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // The alert is shown only after the loading dialog has been disposed.
                ShowAlert(errorMessage, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
            }

            return available;
        }
    }
}
