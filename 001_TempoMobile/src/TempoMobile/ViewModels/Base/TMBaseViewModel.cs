using Acr.UserDialogs;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Services;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Core.Services.Interfaces;
using FenveRix.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using TempoMobile.WebClient.PCL.Models;
using System.Net;

namespace TempoMobile.ViewModels.Base
{
    /// <summary>
    /// Base for the app's view models. It resolves shared services, loads the profile and resources
    /// when a page appears, and hooks app lifecycle events for OpenID token handling.
    /// </summary>
    public abstract class TMBaseViewModel : ViewModelBase
    {
        public readonly IRecursosService RecursosService;
        public readonly IConfiguracionService ConfiguracionService;
        public readonly IAccountService AccountService;
        public readonly IWebClientCaller WebClientCaller;
        public readonly ITokenStore tokenStore;

        private string _result;
        public string Result
        {
            get
            {
                return _result;
            }
            set
            {
                SetProperty(ref _result, value);
            }
        }

        /// <summary>
        /// Se usa para indicar si se quieren solicitar los datos de la página al navegar hacía ella
        /// </summary>
        public bool RequestBaseDataToServerOnNavigation { get; set; }
        /// <summary>
        /// Se usa para indicar si se quieren solicitar los datos de la página al volver de otra aplicacion
        /// </summary>
        public bool RequestBaseDataToServerOnResume { get; set; }
        /// <summary>
        /// Se usa para poder hacer la navegación desde el view model
        /// </summary>
        public INavigation Navigation { get; set; }

        /// <summary>
        /// Se usa para indicar que se quiere omitir la actualización de datos de la página al volver de otra aplicacion
        /// </summary>
        public bool SkipNextBaseDataUpdateOnResume { get; set; }

        /// <summary>
        /// Informa si los datos de la página se están cargando
        /// </summary>
        private bool isLoadingData = false;

        private readonly bool _showLoading = true;
        private readonly bool _subscribeToLifeCycleEvents = true;

        public TMBaseViewModel()
            : this(null, true)
        {
        }

        public TMBaseViewModel(string titulo)
            : this(titulo, true)
        {
        }


        public TMBaseViewModel(bool requestBaseDataToServerOnNavigation)
            : this(null, requestBaseDataToServerOnNavigation)
        {

        }

        public TMBaseViewModel(bool requestBaseDataToServerOnNavigation,
                                bool requestBaseDataToServerOnResume)
            : this(null, requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume)
        {

        }

        public TMBaseViewModel(string titulo, bool requestBaseDataToServerOnNavigation)
            : this(titulo, requestBaseDataToServerOnNavigation, true)
        {

        }

        /// <summary>
        /// showLoading: muestra el aviso de carga mientras se solicitan los datos; updateContentBeforeAppearing: los solicita al aparecer la página;
        /// subscribeToLifeCycleEvents: atiende la vuelta y la pausa de la aplicación. Esta base no tiene botón "más", comandos ni tachado: hasMasButton, loadCommands y showKnockout a false es lo que hace.
        /// </summary>
        public TMBaseViewModel(bool showLoading = true, bool hasMasButton = false, bool updateContentBeforeAppearing = true, bool subscribeToLifeCycleEvents = true, bool loadCommands = false, bool showKnockout = false)
            : this(null, updateContentBeforeAppearing)
        {
            // Only this constructor can turn off the loading indicator or the lifecycle
            // subscriptions. Every other path leaves both true.
            _showLoading = showLoading;
            _subscribeToLifeCycleEvents = subscribeToLifeCycleEvents;
        }

        /// <summary>
        /// Every other constructor ends here. Services are resolved from Bootstrapper.Container, so
        /// the container must be built before any view model is created.
        /// </summary>
        public TMBaseViewModel(string titulo, bool requestBaseDataToServerOnNavigation, bool requestBaseDataToServerOnResume)
        {
            Title = titulo;
            RequestBaseDataToServerOnNavigation = true;
            RequestBaseDataToServerOnNavigation = requestBaseDataToServerOnNavigation;
            RequestBaseDataToServerOnResume = true;
            RequestBaseDataToServerOnResume = requestBaseDataToServerOnResume;
            RecursosService = Bootstrapper.Container.Resolve<IRecursosService>();
            ConfiguracionService = Bootstrapper.Container.Resolve<IConfiguracionService>();
            AccountService = Bootstrapper.Container.Resolve<IAccountService>();            
            WebClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            tokenStore = Bootstrapper.Container.Resolve<ITokenStore>();
        }

        /// <summary>
        /// Se ejecuta al navegar a la pagina pasando parametros
        /// </summary>
        /// <param name="args">Object que pueden llegar a la pag.</param>
        public virtual void Init(object args)
        {
        }

        /// <summary>
        /// Se ejecuta al aparecer la página por primera ves
        /// </summary>
        /// <returns></returns>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            if (_subscribeToLifeCycleEvents)
            {
            // Removing before adding keeps one handler per event however many times the page
            // appears. OnDisappearingAsync does not remove them: Lifecycle.Instance holds this
            // view model until ClearEvents runs.
            Lifecycle.Instance.OnResume -= HandleOnResume;
            Lifecycle.Instance.OnResume += HandleOnResume;
            
            Lifecycle.Instance.OnResume -= HandleOnResumeOpenID;
            Lifecycle.Instance.OnResume += HandleOnResumeOpenID;

            Lifecycle.Instance.OnPause -= HandleOnPauseOpenID;
            // Pause and stop share one handler, each subscribed on its own.
            Lifecycle.Instance.OnPause += HandleOnPauseOpenID;
            Lifecycle.Instance.OnStop -= HandleOnPauseOpenID;
            Lifecycle.Instance.OnStop += HandleOnPauseOpenID;
            }

            if (RequestBaseDataToServerOnNavigation)
                await LoadBaseDataAsync();
        }

        protected async Task LoadBaseDataAsync()
        {
            // A call made while a load is in progress returns at once; it does not wait or queue.
            if (!isLoadingData)
            {
                isLoadingData = true;

                // The skip flag drops one whole load and is then reset, so it must be set again to
                // skip another.
                if (!SkipNextBaseDataUpdateOnResume)
                {
                    // With the indicator off, the using receives null, which C# accepts without
                    // disposing anything.
                    using (_showLoading ? ShowLoading(TempoMobile.Core.TMSettings.Textos.CARGANDO_DATOS) : null)
                    {

                        // Resources are requested only after the profile succeeds, and
                        // OnResumeActionsAsync runs only after both. For a user who is not
                        // authenticated both return false, so derived reload logic never runs.
                        if (await SolicitarPerfilAsync())
                        {
                            if (await SolicitarRecursosAsync())
                            {
                                await OnResumeActionsAsync();
                            }
                        }
                    }
                }
                else
                {
                    SkipNextBaseDataUpdateOnResume = false;
                }
                isLoadingData = false;
            }
        }


        private void HandleOnResumeOpenID(object sender, EventArgs e)
        {
            // Token refresh on resume, and cancellation on pause or stop, apply only in OpenID
            // login mode. Other modes ignore these events.
            if (TempoMobile.Core.TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == (int)TempoMobile.Core.Enumerations.ModoAutenticacion.OpenID)
            {
                tokenStore.InitToken();
            }
        }
        private void HandleOnPauseOpenID(object sender, EventArgs e)
        {
            if (TempoMobile.Core.TMSettings.ConfiguracionSettings.TIPO_INICIO_SESION == (int)TempoMobile.Core.Enumerations.ModoAutenticacion.OpenID)
            {
                tokenStore.CancelProcess();
            }
        }

        /// <summary>
        /// Se ejecuta al desaparacer la página
        /// </summary>
        /// <returns></returns>
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
        }

        public virtual void ClearEvents()
        {
            // Must be called to release the lifecycle subscriptions made in OnAppearingAsync.
            Lifecycle.Instance.OnResume -= HandleOnResume;
            Lifecycle.Instance.OnResume -= HandleOnResumeOpenID;
            Lifecycle.Instance.OnPause -= HandleOnPauseOpenID;
            Lifecycle.Instance.OnStop -= HandleOnPauseOpenID;
        }

        public virtual async Task UpdateUI(bool reloadImage = false)
        {
            // Reaches the root and menu through their shared instances, so both must exist before
            // this runs.
            RootPageVM.RootPageVMInstance.ReloadMaster();
            await MenuPageVM.MenuPageVMInstance.ReloadUserInfo(reloadImage);
        }

        public virtual void UpdateFotoMenu(byte[] source)
        {
            MenuPageVM.MenuPageVMInstance.SetFoto(source);
        }

        /// <summary>
        /// Se ejecuta cuando se establece el modelo de validación de la página.
        /// </summary>
        public Action ValidateModel { get; set; }

        /// <summary>
        /// Se ejecuta cada vez que una variable que impacta en la vista cambia.
        /// Esto obliga a ejecutar la validación, básica, para mostrar los cambios al usuario.
        /// En la calse hija se sobreescribe el método para poder ejecutar la validación,
        /// concreta, de cada página.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            //force the model verification every time a property is changed so ui icons will be refreshed
            ValidateModel?.Invoke();
            // Listeners are notified after validation, so bindings read the state Validate just
            // set.
            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Se llama cuando la pantalla pasa a primer plano y cuando un entorno de un usuario
        /// se autoconfigura al tener por querystring el e-mail del usuario.
        /// </summary>
        protected virtual void HandleOnResume(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Este método es llamado inmediatamente después de solicitar los recursos en LoadBaseDataAsync()
        /// Esto es apropiado para refrescar los datos de las propiedades que dependan estre otras
        /// </summary>
        protected virtual async Task OnResumeActionsAsync()
        {
            await Task.Delay(1);
        }

        private async Task<bool> SolicitarRecursosAsync()
        {
            if (TempoMobile.Core.TMSettings.UsuarioSettings.AUTENTICADO)
            {
                // Read before the request. The UI is refreshed when the stored date has not moved
                // backwards: 100 before and 100 or 120 after refreshes, 90 after does not.
                long fechaUltimaSincronizacion = TempoMobile.Core.TMSettings.UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION;
                var response = await this.RecursosService.SolicitarRecursosAsync();

                if (response.Success)
                {
                    if (TMSettings.UsuarioSettings.FECHA_ULTIMA_SINCRONIZACION >= fechaUltimaSincronizacion)
                        await UpdateUI();
                }
                else
                {
                    // Unauthorized responses and failures without a WebApiException show no alert.
                    // The server's message is preferred, then the exception message, then an empty
                    // string.
                    if (response.WebApiException != null && !response.WebApiException.IsUnauthorized)
                    {
                        var message = string.IsNullOrEmpty(response.WebApiException.Error?.message) ?
                                        response.WebApiException.Message : response.WebApiException.Error?.message;

                        var alertConfig = new AlertConfig { Message = message ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        ShowAlert(alertConfig);
                    }
                }

                return response.Success;
            }
            else
                return false;
        }

        private async Task<bool> SolicitarPerfilAsync()
        {
            if (TempoMobile.Core.TMSettings.UsuarioSettings.AUTENTICADO)
            {
                var response = await this.WebClientCaller.ExecuteAction(() =>
                {
                    return this.AccountService.SolicitarPerfilAsync();
                });

                if (!response.Success)
                {
                    // Unlike the resources request, an alert here also needs a server error body.
                    // Unauthorized responses still stay silent.
                    if (response.WebApiException != null && response.WebApiException.Error != null)
                    {
                        var message = string.IsNullOrEmpty(response.WebApiException.Error?.message) ?
                                        response.WebApiException.Message : response.WebApiException.Error?.message;

                        var alertConfig = new AlertConfig { Message = message ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        if (response.WebApiException.HttpStatusCode != HttpStatusCode.Unauthorized)
                            ShowAlert(alertConfig);
                    }
                }
                return response.Success;
            }
            else
                return false;
        }
        
    }
}
