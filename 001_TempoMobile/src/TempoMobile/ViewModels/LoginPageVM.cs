/*
 * Backs the login screen: it holds the bound username, password and save-credentials fields and
 * the login and configuration commands, and it validates settings before signing in. Signing in
 * goes one of two ways, chosen by ConfiguracionSettings.TIPO_INICIO_SESION: a direct form login,
 * or an OpenID login whose token is stored before the account service is called with the returned
 * username. Both ways end in ActionsOnSuccessLoginAsync, which loads resources and replaces the
 * app's main page with the root page. IsBusy keeps a second login from starting while one is
 * running. The flag _skipInitData, shared between NavigateToExternalConfiguration and
 * OnAppearingAsync, keeps typed values when the user comes back from the configuration page.
 */
using Acr.UserDialogs;
using Autofac;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Enumerations;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models.OpenID;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Strategies;
using TempoMobile.Styles;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Exceptions;
using Xamarin.Forms;

namespace TempoMobile.ViewModels {

    /// <summary>
    /// Login screen view model; base(false, false) configures the validation base class, and
    /// validity is exposed through IsValid and Errors.
    /// </summary>
    public class LoginPageVM : BaseViewModelWithValidation {
        
        #region Properties Names

        /// <summary>
        /// Property names passed to SetProperty so that change notifications carry these exact
        /// strings.
        /// </summary>
        public const string USERNAME_PROPERTY_NAME = "Username";
        public const string PASSWORD_PROPERTY_NAME = "Password";
        public const string SAVE_CREDENTIALS_PROPERTY_NAME = "SaveCredentials";
        public const string SHOW_SAVE_CREDENTIALS_PROPERTY_NAME = "ShowSaveCredentials";
        public const string LOGIN_COMMAND_PROPERTY_NAME = "LoginCommand";
        public const string CONFIG_COMMAND_PROPERTY_NAME = "ConfigCommand";
        public const string LOGIN_BUTTON_BACKGROUND_COLOR_PROPERTY_NAME = "LoginButtonBackgroundColor";

        #endregion

        #region Atributos

        private readonly IAccountService _accountService;
        private readonly IMenuStrategy _menuStrategy;
        private readonly IConfiguracionService _configuracionService;
        /// <summary>
        /// Resolved lazily the first time Validate runs in a non-OpenID mode, not in the
        /// constructor.
        /// </summary>
        private IAppVersionService _appVersionService;
        private ITokenStore tokenStore;
        private IAgendaService _agendaService = null;

        #endregion

        #region Propiedades
        private string _username = string.Empty;
        public string Username
        {
            get { return _username; }
            set
            {
                SetProperty( ref _username, value, USERNAME_PROPERTY_NAME , true );
            }
        }

        private string _password = string.Empty;
        public string Password
        {
            get { return _password; }
            set
            {
                SetProperty( ref _password, value, PASSWORD_PROPERTY_NAME , true );
            }
        }

        private bool _saveCredentials = false;
        public bool SaveCredentials
        {
            get { return _saveCredentials; }
            set
            {
                SetProperty( ref _saveCredentials, value, SAVE_CREDENTIALS_PROPERTY_NAME , true );
            }
        }

        private bool _showSaveCredentials = false;
        public bool ShowSaveCredentials
        {
            get { return _showSaveCredentials; }
            set
            {
                SetProperty( ref _showSaveCredentials, value, SHOW_SAVE_CREDENTIALS_PROPERTY_NAME , true );
            }
        }

        /// <summary>
        /// Debounce flag for the configuration command; cleared on a tap and set again by a
        /// one-shot timer.
        /// </summary>
        private bool _allowClick = true;
        private Command _loginCommand;
        private Color _loginButtonBackgroundColor;

        public Color LoginButtonBackgroundColor
        {
            get { return this._loginButtonBackgroundColor; }
            set
            {
                SetProperty( ref _loginButtonBackgroundColor, value, LOGIN_BUTTON_BACKGROUND_COLOR_PROPERTY_NAME , true );
            }
        }

        public ICommand NavigateToExternalConfigurationCommand { get; private set; }

        #endregion



        public LoginPageVM()
            :base(false, false) {

            // Keeps LoginButtonBackgroundColor in step with IsValid through HandlePropertyChanged.
            this.PropertyChanged += HandlePropertyChanged;

            // A first tap clears _allowClick and navigates; taps during the next 500 ms do
            // nothing, because every tap starts a timer that sets the flag back to true.
            NavigateToExternalConfigurationCommand = new Command( async () => {
                if(_allowClick) {
                    _allowClick = false;
                    await NavigateToExternalConfiguration();
                }
                Device.StartTimer( TimeSpan.FromMilliseconds( 500 ), () => {
                    this._allowClick = true;
                    // Returning false makes the timer fire only once.
                    return false;
                } );
            } );

            _accountService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAccountService>();
            _menuStrategy = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IMenuStrategy>();
            _configuracionService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IConfiguracionService>();
            tokenStore = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<ITokenStore>();
            _agendaService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAgendaService>();

            // Necesitamos forzar la activación de la ubicación en iOS por si el usuario nunca la activó antes
            if(Device.RuntimePlatform == Device.iOS) {
                // Starts and then stops listening without awaiting either call, only so that iOS
                // location activation happens; the 1 ms interval and distance of 1 keep the
                // session minimal.
                if(!Geolocator.Instance.Service.IsListening) {
#pragma warning disable CS4014 // Dado que esta llamada no se espera, la ejecución del método actual continúa antes de que se complete la llamada
                    Geolocator.Instance.Service.StartListeningAsync( TimeSpan.FromMilliseconds( 1 ), 1, false, null );
                    Geolocator.Instance.Service.StopListeningAsync();
#pragma warning restore CS4014 // Dado que esta llamada no se espera, la ejecución del método actual continúa antes de que se complete la llamada
                }
            }

            // Si el dispositivo es compartido, quitamos la opción de guardar credenciales
            ShowSaveCredentials = !this.ConfiguracionService.DispositivoCompartido;
        }

        private bool _skipInitData = false;
        private bool _comprobarVersion = false;

        #region Validations

        /// <summary>
        /// Rebuilds Errors from scratch and sets IsValid to true only when no rule added a message.
        /// </summary>
        public override void Validate() {

            Errors.Clear();

            // Non-OpenID modes need only a non-empty username and password; OpenID mode checks the
            // server URL, the deployed API version and the three OpenID settings instead.
            if(ConfiguracionSettings.TIPO_INICIO_SESION != (int)ModoAutenticacion.OpenID) {

                if(_appVersionService == null) {
                    _appVersionService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAppVersionService>();
                }

                var currentVersionApp = new Version( _appVersionService.GetVersion() );

                if(string.IsNullOrEmpty( Username ) || string.IsNullOrEmpty( Password )) {
                    Errors.Add( Textos.CAMPO_REQUERIDO );
                }
            } else {

                // VAlidamos URL de servidor
                if(string.IsNullOrEmpty(_configuracionService?.Servidor)) {
                    Errors.Add( Textos.URL_SERVIDOR_INCORRECTA );
                }

                //Comprobamos que existe la definición de la api  a través del config headless que viene en el mobile cuando se despliega
                if(VersionSettings.ApiAssemblyVersion.Equals("0.0.0.0")) {
                    Errors.Add( Textos.WEB_API_NO_DISPONIBLE );
                }

                // Supplies a default format text, with {0} as the name of the missing parameter,
                // when the localized one is empty, so String.Format below always has a pattern.
                if (String.IsNullOrEmpty(Textos.OPEN_ID_PARAMETER_ERROR)) {
                    Textos.OPEN_ID_PARAMETER_ERROR = "No tiene bien configurado los parámetros de OpenId. Parámetro {0}. Por favor, contacte con su administrador";
                }

                if (String.IsNullOrEmpty(ConfiguracionSettings.OPENID_ISSUER_ENDPOINT_URL)) {
                    Errors.Add( String.Format( Textos.OPEN_ID_PARAMETER_ERROR, "IssuerUrl" ) );
                }

                if (String.IsNullOrEmpty(ConfiguracionSettings.OPENID_CLIENT_ID)) {
                    Errors.Add( String.Format( Textos.OPEN_ID_PARAMETER_ERROR, "ClientId" ) );
                }

                if (String.IsNullOrEmpty(ConfiguracionSettings.OPENID_CLAIM_USERNAME)) {
                    Errors.Add( String.Format( Textos.OPEN_ID_PARAMETER_ERROR, "ClaimUsername" ) );
                }
            }

            // For example, an empty client id plus an empty claim username leaves two errors, so
            // IsValid becomes false and the first message is shown.
            IsValid = !Errors.Any();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Created on first access and reused afterwards, so bindings always see the same instance.
        /// </summary>
        public Command LoginCommand
            => _loginCommand ?? (_loginCommand = new Command( async () => await ExecuteLoginActionsCommand() ));

        protected async Task ExecuteLoginActionsCommand() {

            // Drops taps while a login is in progress, since IsBusy stays true until the chosen
            // login path returns.
            if(IsBusy) {
                return;
            }

            // Only OpenID mode validates again here; other modes use whatever IsValid the base
            // class already holds.
            if(ConfiguracionSettings.TIPO_INICIO_SESION == (int)ModoAutenticacion.OpenID)
                Validate();

            if(!IsValid) {
                ShowAlert( Errors.First(), Textos.ERROR, Textos.ACEPTAR );
                return;
            }

            //primer parámetro de configuración a nivel de aplicación al inicio, aunque ya se están validando los valores en el reintroducido de valores IP
            //y URL en la pantalla de configuración externa
            if(String.IsNullOrEmpty(ConfiguracionService.Servidor) || !ValidatorsHelpers.IsValidURL(ConfiguracionService.Servidor)) {
                ShowAlert( Textos.URL_SERVIDOR_INCORRECTA, Textos.ERROR, Textos.ACEPTAR );
                return;
            }

            IsBusy = true;


            var currentApiVersion = new Version( VersionSettings.ApiAssemblyVersion );
            var needPersistenceCrendentialVersion = new Version( 9, 0, 0 );

            //comprobación de la versión de la API para saber si TMMobile necesita cargar o no las credenciales persistidas
            if(currentApiVersion >= needPersistenceCrendentialVersion) {
                this.SaveCredentials = true;
            }


            // Stores the final choice in configuration before login, so any later read of
            // GuardarCredenciales sees it.
            ConfiguracionService.GuardarCredenciales = this.SaveCredentials;

            // When VersionSettings.Break is set, no login is tried and only the unavailable-API
            // alert is shown.
            if(VersionSettings.Break) {
                var alertConfig = new AlertConfig() {
                    Message = Textos.WEB_API_NO_DISPONIBLE,
                    Title = Textos.ERROR,
                    OkText = Textos.ACEPTAR
                };
                ShowAlert( alertConfig );
            } else if(ConfiguracionSettings.TIPO_INICIO_SESION != (int)ModoAutenticacion.OpenID) {
                await FormsLoginAsync();
            } else {
                // OpenID needs a live connection for the identity provider, so it is checked up
                // front; form login reports connectivity through its own result instead.
                if(Core.Reachability.Instance.Service.GetIsConnected()) {
                    await OpenIdLoginAsync();
                } else {
                    ShowAlert( Textos.SIN_CONEXION_INTERNET, Textos.ERROR, Textos.ACEPTAR );
                }
            }

            // Reached on every path because the login helpers catch their own exceptions; on
            // Android the OpenID path may already have cleared IsBusy through its timer.
            IsBusy = false;
        }

        /// <summary>
        /// Calls the account service with the typed credentials inside a loading indicator and maps
        /// each kind of failed result to an alert.
        /// </summary>
        private async Task FormsLoginAsync() {

            var loginSuccess = false;

            using(ShowLoading( Textos.REALIZANDO_LOGIN )) {
                try {
                    WebClientResult result = await _accountService.LoginAsync( this.Username, this.Password, true );

                    if(result.Success) {

                        loginSuccess = true;

                    } else if(result.WebApiException != null) {

                        CrashReport.Instance.Send( result.WebApiException );

                        // Prefers the server's error message and falls back to the exception's own
                        // message when it is empty.
                        var message = string.IsNullOrEmpty( result.WebApiException.Error?.message ) ? result.WebApiException.Message : result.WebApiException.Error?.message;
                        var alertConfig = new AlertConfig() {
                            Message = message,
                            Title = Textos.ERROR,
                            OkText = Textos.ACEPTAR
                        };
                        ShowAlert( alertConfig );
                    } else if(result.NoConnectivity) {
                        var alertConfig = new AlertConfig() {
                            Message = result.NoServerConnectivity ? Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
                            Title = Textos.ERROR,
                            OkText = Textos.ACEPTAR
                        };
                        ShowAlert( alertConfig );
                    }
                } catch(Exception ex) {
                    CrashReport.Instance.Send( ex );
                }

                // Still inside the using block, so the loading indicator stays up while resources
                // load and the page changes.
                if(loginSuccess) {
                    await ActionsOnSuccessLoginAsync( this.Username );
                }
            }
        }

        /// <summary>
        /// Non-empty tokens become "***" while null or empty ones pass through unchanged, so the
        /// diagnostic text shows whether a token was present without exposing it.
        /// </summary>
        private static string MaskToken(string token) {
            return string.IsNullOrEmpty( token ) ? token : "***";
        }

        private async Task OpenIdLoginAsync() {

            var openIDService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IOpendIDService>();

            // On Android a one-shot 10 second timer clears IsBusy, so the login button works again
            // even if the external sign-in flow does not return control normally.
            if(Device.RuntimePlatform == Device.Android) {
                Device.StartTimer( TimeSpan.FromSeconds( 10 ), () => {
                    this.IsBusy = false;
                    return false;
                } );
            }

            LoginResult result = await openIDService.LoginAsync();

            // Diagnostic summary of the OpenID result with tokens masked; it is used only as the
            // message of the crash report in the failure branch.
            string strFormatResult = string.Format( "RESULT LOGIN TOKEN - IsError: {0} \nError: {1} \nAccessToken: {2} \nAccessTokenExpiration: {3} \nAuthenticationTime: {4} \nIdentityToken: {5} \nRefreshToken: {6} \nUsername: {7}",
                                                    result.IsError, result.Error, MaskToken( result.AccessToken ), result.AccessTokenExpiration.ToString( "o" ), result.AuthenticationTime?.ToString( "o" ), MaskToken( result.IdentityToken ), MaskToken( result.RefreshToken ), result.Username );

            if(!result.IsError) {    //Autenticación Correcta
                using(ShowLoading( Textos.REALIZANDO_LOGIN )) {

                    var loginSuccess = false;

                    try {

                        // The token is saved before the account login, and ResetToken below
                        // removes it again if that login fails, so a rejected user leaves no
                        // stored token.
                        await tokenStore.SaveToken( result.AccessToken, result.IdentityToken, result.Username, result.AuthenticationTime, result.RefreshToken, result.AccessTokenExpiration );

                        // Uses an empty password, since the identity was already proven by the
                        // OpenID result.
                        WebClientResult loginResult = await _accountService.LoginAsync( result.Username, string.Empty, result.CanChangePassword );

                        if(loginResult.Success) {

                            loginSuccess = true;
                        } else {

                            tokenStore.ResetToken();

                            if(loginResult.NoConnectivity) {
                                var alertConfig = new AlertConfig() {
                                    Message = loginResult.NoServerConnectivity ? Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
                                    Title = Textos.ERROR,
                                    OkText = Textos.ACEPTAR
                                };
                                ShowAlert( alertConfig );
                            } else if(loginResult.WebApiException.Error != null && !string.IsNullOrEmpty( loginResult.WebApiException.Error.message )) {
                                var alertConfig = new AlertConfig() {
                                    Message = loginResult.WebApiException.Error.message,
                                    Title = Textos.ERROR,
                                    OkText = Textos.ACEPTAR,
                                    OnAction = async () => {
                                        await openIDService.LogoutAsync( result.IdentityToken );
                                    }

                                };
                                ShowAlert( alertConfig );
                            } else {
                                var alertConfig = new AlertConfig() {
                                    Message = Textos.SIN_CONEXION_SERVIDOR,
                                    Title = Textos.ERROR,
                                    OkText = Textos.ACEPTAR
                                };
                                ShowAlert( alertConfig );
                            }
                        }
                    } catch(Exception ex) {
                        CrashReport.Instance.Send( ex );
                    }

                    if(loginSuccess) {
                        await ActionsOnSuccessLoginAsync( this.Username );
                    }
                }
            } else {    //Autenticación Incorrecta
                tokenStore.ResetToken();

                // A user cancel ends silently; every other error, including one with no text, is
                // reported with the masked summary and shown to the user.
                if (String.IsNullOrEmpty(result.Error) ||  !result.Error.Equals("UserCancel")) {
                    var exc_opid = new OpenId_LOGIN_ERROR( strFormatResult );
                    CrashReport.Instance.Send( exc_opid );

                    var alertConfig = new AlertConfig() {
                        Message = result.Error,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR
                    };
                    ShowAlert( alertConfig );
                }
            }
        }

        /// <summary>
        /// Runs after a successful login: registers the user for analytics when a name is known,
        /// then requests the user's resources from the server.
        /// </summary>
        private async Task ActionsOnSuccessLoginAsync(string username) {
            if(!string.IsNullOrEmpty( username )) {
                InsightsAnalytics.RegistrarUsuario( ConfiguracionService.Servidor, username );
            }

            WebClientResult recursosResult = await RecursosService.SolicitarRecursosAsync();
            if(recursosResult.Success) {
                // When the loaded permissions give no menu option, the user is told and stays on
                // the login page.
                if(_menuStrategy.CheckSinOpcionesMenu()) {
                    var alertConfig = new AlertConfig() {
                        Message = Textos.SIN_PERMISOS,
                        Title = Textos.SIN_PERMISOS_TITLE,
                        OkText = Textos.ACEPTAR
                    };
                    ShowAlert( alertConfig );
                } else {

                    // Subscribers are told about the authentication before the root page replaces
                    // the login page.
                    Lifecycle.Instance.RaiseOnUserAuthentication();

                    var viewFactory = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<FenveRix.Factory.IViewFactory>();
                    Application.Current.MainPage = viewFactory.Resolve<RootPageVM>();

                    // Clears the agenda's static state left from an earlier session, then pending
                    // validations are computed for the new user.
                    _agendaService.CleanAppStaticVariablesInLoginLogout();

                    TempoMobileApp.CalculatePendingValidations();
                }
            } else if(recursosResult.WebApiException != null && !recursosResult.WebApiException.IsUnauthorized) {
                var message = string.IsNullOrEmpty( recursosResult.WebApiException.Error?.message ) ? recursosResult.WebApiException.Message : recursosResult.WebApiException.Error?.message;
                var alertConfig = new AlertConfig() {
                    Message = message ?? string.Empty,
                    Title = Textos.ERROR,
                    OkText = Textos.ACEPTAR
                };
                ShowAlert( alertConfig );
            }
        }
        #endregion


        private void HandlePropertyChanged(object sender , System.ComponentModel.PropertyChangedEventArgs e) {

            // Whenever IsValid changes, the login button switches between the enabled and disabled
            // colours.
            if(e.PropertyName.Equals( nameof( IsValid ) )) {
                LoginButtonBackgroundColor = this.IsValid ? Colores.ButtonEnableColor : Colores.ButtonDisableColor;
            }
        }

        private void InitData() {
            // A shared device never pre-fills the last username; otherwise the stored one is
            // restored.
            Username = ConfiguracionService.DispositivoCompartido ? string.Empty : UsuarioSettings.USERNAME;
            SaveCredentials = ConfiguracionService.GuardarCredenciales;
            LoginButtonBackgroundColor = this.IsValid ? Colores.ButtonEnableColor : Colores.ButtonDisableColor;
        }

        private async Task NavigateToExternalConfiguration() {
            // Set before navigating so that the OnAppearingAsync after returning keeps the fields
            // instead of reloading them from settings.
            _skipInitData = true;
            await Navigator.PushAsync<ConfiguracionExternaPageVM>();
        }

        /// <summary>
        /// True only in Forms and LDAP modes, which are the modes that use the username and
        /// password fields.
        /// </summary>
        public bool ShowFormButtons
        {
            get { return this.showFormButtons; }
            set
            {
                SetProperty( ref this.showFormButtons, value, () => this.ShowFormButtons, true );
            }
        }
        private bool showFormButtons = true;

        public bool ShowView
        {
            get { return this.showView; }
            set { SetProperty( ref this.showView, value ); }
        }
        private bool showView;

        #region Life Cycle

        public override async Task OnAppearingAsync() {

            // Clears any busy state left by a login that ended while the page was hidden.
            IsBusy = false;

            if(String.IsNullOrEmpty( _configuracionService.Servidor )) {
                _comprobarVersion = true;
            }

            ShowFormButtons = ConfiguracionSettings.TIPO_INICIO_SESION == (int)ModoAutenticacion.Forms || ConfiguracionSettings.TIPO_INICIO_SESION == (int)ModoAutenticacion.LDAP;

            ShowView = true;

            // Overrides the constructor's value: the save option also needs the form fields to be
            // visible.
            ShowSaveCredentials = !ConfiguracionService.DispositivoCompartido && ShowFormButtons;

            await base.OnAppearingAsync();

            // Consumes the skip flag once, so the next normal appearance reloads the data again.
            if(!_skipInitData) {
                InitData();
            } else {
                _skipInitData = false;
            }

            // Showing the login page marks the user as not authenticated, disallows back
            // navigation and turns off touch notifications until a login succeeds.
            UsuarioSettings.AUTENTICADO = false;
            VariablesEntorno.Instance.VolverAtrasPermitido = false;

            Lifecycle.Instance.NotifyOnTouchEvent = false;
        }

        public override async Task OnDisappearingAsync() {

            IsBusy = false;
            await base.OnDisappearingAsync();

            // Touch notifications come back only when the page is left after a successful
            // authentication.
            if(UsuarioSettings.AUTENTICADO) {
                Lifecycle.Instance.NotifyOnTouchEvent = true;
            }
        }

        #endregion

    }

}
