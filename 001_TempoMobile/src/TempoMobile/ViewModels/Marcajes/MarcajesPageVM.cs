/*
 * Drives the clock-in/clock-out screen: it shows a clock synced to server time, tracks the device
 * position when geolocation is required, lists today's punches and sends entry or exit requests.
 * The constructor resolves services from the container and sets visibility flags. OnAppearingAsync
 * subscribes to MessagingCenter, lifecycle pause and clock ticks, loads the day's punches and
 * starts the locator; OnDisappearingAsync undoes those subscriptions. In and Out run
 * CheckValidAndReadyMarcaje, then RealizarMarcaje, which builds a MarcajeRequest from Options, the
 * task choice and the stored coordinates, then resets the form and reloads on success. IsBusy and
 * the position flag _geolocalizacionCorrecta are shared across these paths.
 */
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using FenveRix.Reloj;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.PermisosDispositivo;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Helpers;
using TempoMobile.Models.Marcajes;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using static TempoMobile.Core.TMSettings;
using GeolocationError = Plugin.Geolocator.Abstractions.GeolocationError;
using Tarea = TempoMobile.Core.Models.Tarea;
using Incidencia = TempoMobile.Core.Models.Incidencia;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesPageVM : BaseViewModelWithValidation
    {
        /// <summary>
        /// Minimum distance between position updates, passed with _LOCATOR_TIEMPO_MINIMO to every
        /// StartListeningAsync call.
        /// </summary>
        private const int _LOCATOR_DISTANCIA_MINIMA = 5;
        /// <summary>
        /// Resolved in the constructor; started with the server time in RecargarHoraServidor and
        /// read by OnClockChanged on each tick.
        /// </summary>
        private IReloj _reloj;

        private readonly IMarcajesService _marcajesService;
        private IRecursosService _recursosService;
		private readonly IImageHelper _imageHelper;

		/// <summary>
		/// Set to true only by a position update whose accuracy truncates to 500 or less. It is
		/// cleared on deactivation and on locator errors, and it gates Validate and re-activation.
		/// </summary>
		private bool _geolocalizacionCorrecta;
        /// <summary>
        /// True only after a successful server time fetch. While false, EstablecerFechaHora shows
        /// placeholders and clock ticks are ignored.
        /// </summary>
        private bool _fechaHoraServidorDisponible;
        /// <summary>
        /// Keeps the loading dialog opened by RecargarHoraServidor so CloseDialog can hide it
        /// before the retry sheet appears.
        /// </summary>
        private IProgressDialog dialog;
        /// <summary>
        /// Set once the permission is refused, after which ActivarGeolocalizacion returns
        /// immediately. Nothing shown here resets it, so it stays set for this view model's
        /// lifetime.
        /// </summary>
        private bool _permisoGeolocalizacionSolicitado;
        private string _hora;
        private string _fecha;
        private DateTime _fechaHora;
        private int _precisionAccuracy;
        private string _optionsLabel;
        private double _latitude;
        private double _longitude;
        private double _altitude;
        private string _locationMessage;
        private bool _hasOptions;
        /// <summary>
        /// Null until the first position update; NavigateToPosition does nothing while it is null.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position _lastPosition;
        /// <summary>
        /// Set just before opening the options page so OnDisappearingAsync keeps the "Opciones"
        /// subscription. The next OnAppearingAsync then skips subscribing again and clears the
        /// flag.
        /// </summary>
        private bool _keepMessagingCenterActivated;
        private string _tareaButtonText;
        private bool _tareaButtonVisibility;
        private bool _geolocalizacionVisibility;
        private Tarea _tareaSelected;
        private string _entradaText;
        private string _salidaText;
        private CultureInfo _cultureUsuarioConectado;
        private IEnumerable<ParEntradaSalidaModel> _listParesMarcajes;
        private string _sinMarcajesText;
        private bool _sinMarcajes;
        private bool _visibleMarcajeManual;
        private bool _showHistory;
        private bool _enabledSalida;

        public ICommand InCommand { get; private set; }
        public ICommand OutCommand { get; private set; }
        public ICommand NavigateToPositionCommand { get; private set; }
        public ICommand NavigateToEntriesOptionsCommand { get; private set; }
        public ICommand NavigateToListTareasCommand { get; private set; }
        public ICommand NavigateToMarcajeManualCommand { get; set; }
        public ICommand ShowHistoryListEntries { get; private set; }
        public ICommand RefreshCommand { get; }

        /// <summary>
        /// Result of the most recent permission request. It decides which message Validate reports
        /// and whether the post-validation permission check fails.
        /// </summary>
        private bool locationStatus;
        private bool isRefreshing;

        /// <summary>
        /// Raises the change notification on every set, even when the value is unchanged.
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public string Hour
        {
            get { return _hora; }
            private set { SetProperty(ref _hora, value); }
        }

        public string Date
        {
            get { return _fecha; }
            private set { SetProperty(ref _fecha, value); }
        }

        public int PositionAccuracy
        {
            get { return _precisionAccuracy; }
            private set { SetProperty(ref _precisionAccuracy, value); }
        }

        public string OptionsLabel
        {
            get { return _optionsLabel; }
            set { SetProperty(ref _optionsLabel, value); }
        }

        public Tarea TareaSelected
        {
            get { return _tareaSelected; }
            set { SetProperty(ref _tareaSelected, value); }
        }

        public string TareaButtonText
        {
            get { return _tareaButtonText; }
            set { SetProperty(ref _tareaButtonText, value); }
        }

        public bool TareaButtonVisibility
        {
            get { return _tareaButtonVisibility; }
            private set { SetProperty(ref _tareaButtonVisibility, value); }
        }

        public bool GeolocalizacionVisibility
        {
            get { return _geolocalizacionVisibility; }
            private set { SetProperty(ref _geolocalizacionVisibility, value); }
        }

        public double Latitud
        {
            get { return _latitude; }
            private set { SetProperty(ref _latitude, value); }
        }

        public double Longitud
        {
            get { return _longitude; }
            private set { SetProperty(ref _longitude, value); }
        }

        public double Altitud
        {
            get { return _altitude; }
            private set { SetProperty(ref _altitude, value); }
        }

        public string LocationMessage
        {
            get { return _locationMessage; }
            private set { SetProperty(ref _locationMessage, value); }
        }

        public bool EntryHasOptions
        {
            get { return _hasOptions; }
            private set { SetProperty(ref _hasOptions, value); }
        }

        public string EntradaText
        {
            get { return _entradaText; }
            set { SetProperty(ref _entradaText, value); }
        }

        public string SalidaText
        {
            get { return _salidaText; }
            set { SetProperty(ref _salidaText, value); }
        }

        public string SinMarcajesText
        {
            get { return _sinMarcajesText; }
            set { SetProperty(ref _sinMarcajesText, value); }
        }

        public bool SinMarcajes
        {
            get { return _sinMarcajes; }
            private set { SetProperty(ref _sinMarcajes, value); }
        }

        public bool VisibleMarcajeManual
        {
            get { return _visibleMarcajeManual; }
            set { SetProperty(ref _visibleMarcajeManual, value); }
        }

        public bool ShowHistory
        {
            get { return _showHistory; }
            set { SetProperty(ref _showHistory, value); }
        }

        public bool EnabledSalida
        {
            get { return _enabledSalida; }
            set { SetProperty(ref _enabledSalida, value); }
        }

        /// <summary>
        /// Replaced only by the "Opciones" message and set to null by ResetFormulario; every reader
        /// checks it for null.
        /// </summary>
        public MarcajesOpcionesModel Options { get; private set; }

        public IEnumerable<ParEntradaSalidaModel> ListParesMarcajes
        {
            get { return _listParesMarcajes; }
            set { SetProperty(ref _listParesMarcajes, value); }
        }

        private Command onPauseEventCommand;
        /// <summary>
        /// Created lazily and run from HandleOnPause, so pausing the app stops position updates.
        /// </summary>
        private Command OnPauseEventCommand => onPauseEventCommand ?? (onPauseEventCommand = new Command(async () => await DesactivarGeolocalizacion()));

        private Command loadMarcajesDelDiaCommand;
        /// <summary>
        /// Wrapped in a command so OnAppearingAsync can start the load through Execute without
        /// awaiting it.
        /// </summary>
        private Command LoadMarcajesDelDiaCommand => loadMarcajesDelDiaCommand ?? (loadMarcajesDelDiaCommand = new Command(async () => await LoadMarcajesDelDia()));

        /// <summary>
        /// Minimum interval between position updates handed to the locator.
        /// </summary>
        private readonly TimeSpan _LOCATOR_TIEMPO_MINIMO = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Resolves all services from Bootstrapper.Container. EstablecerFechaHora runs last, after
        /// the culture is known, and shows the "-- : --" placeholder because no server time is
        /// available yet.
        /// </summary>
        public MarcajesPageVM()
        {
            Title = TMSettings.Textos.MARCAJES;

		    _reloj = Bootstrapper.Container.Resolve<IReloj>();
            _marcajesService = Bootstrapper.Container.Resolve<IMarcajesService>();
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

			ComprobarPermisoGeolocalizacion();

            LocationMessage = TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA;

            InCommand = new Command(async () => await In());
            OutCommand = new Command(async () => await Out());
            NavigateToPositionCommand = new Command(async () => await NavigateToPosition());
            NavigateToEntriesOptionsCommand = new Command(async () => await NavigateToEntriesOptions());
            NavigateToListTareasCommand = new Command(async () => await NavigateToListTareas());
            ShowHistoryListEntries = new Command(async () => await NavigateToHistoryListEntries());
            // IsRefreshing guards against overlapping pulls; the refresh reruns the whole
            // appearing sequence and clears the flag when it finishes.
            RefreshCommand = new Command(async () =>
            {
                if (IsRefreshing) { return; }
                IsRefreshing = true;
                await OnAppearingAsync();
                IsRefreshing = false;
            });
            NavigateToMarcajeManualCommand = new Command(async () => await NavigateToMarcajeManual());

            ComprobarVisibilidadTareas();
            GetCultureUsuarioConectado();
            EstablecerFechaHora();
        }

        /// <summary>
        /// Rebuilds Errors from scratch and sets IsValid from whether any error was added.
        /// CheckValidAndReadyMarcaje reads both right after calling this.
        /// </summary>
        public override void Validate()
        {
            Errors.Clear();

            // A position error is reported only when geolocation is required and no accurate fix
            // has arrived yet.
            if (GeolocalizacionVisibility && !_geolocalizacionCorrecta)
            {
                var message = "";

                if (locationStatus)
                {
                    // A granted permission means a fix is still pending, so the "geolocating" text
                    // is used, with a trailing '¿' dropped if present. CheckValidAndReadyMarcaje
                    // compares the first error with this same derived string.
                    message = TMSettings.Textos.GEOLOCALIZANDO[^1] == '¿' ? TMSettings.Textos.GEOLOCALIZANDO[0..^1] : TMSettings.Textos.GEOLOCALIZANDO;
                }
                else
                {
                    message = TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA;
                }

                Errors.Add(message);
            }

            // Limit of 200 characters: a 201-character comment adds the max-length error, while a
            // null or shorter comment passes.
            if (Options != null && Options.Comment != null && Options.Comment.Length > 200)
            {
                Errors.Add(TMSettings.Textos.COMENTARIO_MAX_LENGTH);
            }

            IsValid = !Errors.Any();
        }

        /// <summary>
        /// After the base refresh, re-reads the permission settings and then checks that the
        /// options' incidence and task still exist on the server.
        /// </summary>
        public async override Task UpdateUI(bool reloadImage = false)
        {
            await base.UpdateUI(reloadImage);

            ComprobarVisibilidadTareas();
            ComprobarPermisoGeolocalizacion();
            await ComprobarIncidenciasYTareasSeleccionadas();
        }

        public async override Task OnAppearingAsync()
        {
            // Exit availability is recomputed on every appearance. When a task is mandatory, exit
            // is enabled only while no task is selected; otherwise it is disabled if the options
            // carry a task.
            VisibleMarcajeManual = PermisosSettings.MARCAJE_MANUAL;
            EnabledSalida = true;
            if (PermisosSettings.MARCAJE_TAREA_OBLIGADA)
            {
                EnabledSalida = TareaSelected == null;
            }
            else if (Options != null && Options.Tarea != null)
            {
                EnabledSalida = false;
            }

            // Subscribes only when not returning from the options page, where the subscription was
            // kept alive; in that case the flag is consumed instead.
            if (!_keepMessagingCenterActivated)
            {
                MessagingCenter.Subscribe<MarcajesOpcionesModel>(this, "Opciones", (options) =>
                {
                    Options = options;
                    CheckHasOptions();
                });
            }
            else
            {
                _keepMessagingCenterActivated = false;
            }

            // Base appearing logic runs after the options subscription is in place and before the
            // texts and event handlers are set.
            await base.OnAppearingAsync();

            EstablecerTextosDeLaPantalla();

            // Each handler attached here is detached in OnDisappearingAsync, so appearing and
            // disappearing must stay paired.
            Lifecycle.Instance.OnPause += HandleOnPause;

            _reloj.PropertyChanged += OnClockChanged;

            // Fire-and-forget: Execute returns at once and the day's punches load while the rest
            // of this method continues.
            LoadMarcajesDelDiaCommand.Execute(null);

            // Tapping a punch in the list arrives as this message and opens the editor for it.
            MessagingCenter.Subscribe<MarcajeModel>(this, "MarcajeModel", async (marcaje) =>
            {
                await NavigateToMarcajeEdicion(marcaje);
            });

            // Starts the locator when a fix is required and none is accurate yet.
            if (GeolocalizacionVisibility && !_geolocalizacionCorrecta)
            {
                await ActivarGeolocalizacion();
            }
        }

        /// <summary>
        /// Reapplied on appearing, resume and reset so labels follow the current TMSettings.Textos
        /// values. The task button shows the selected task's name when there is one.
        /// </summary>
        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.MARCAJES;
            EntradaText = TMSettings.Textos.ENTRADA;
            SalidaText = TMSettings.Textos.SALIDA;
            SinMarcajesText = TMSettings.Textos.SIN_MARCAJES_DIA;
            OptionsLabel = TMSettings.Textos.OPCIONES;
            TareaButtonText = TareaSelected != null ? $"{TMSettings.Textos.TAREA}: {TareaSelected.Nombre}" : TMSettings.Textos.TAREA;
        }

        /// <summary>
        /// Requests only today, with today as both the start and end of the range, under a loading
        /// indicator, through WebClientCaller.
        /// </summary>
        private async Task LoadMarcajesDelDia()
        {
            int usuarioConectado = UsuarioSettings.ID;
            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                var hoy = DateTime.Today.Date;
                var marcajesResult = await WebClientCaller.ExecuteAction(() => _marcajesService.ObtenerListaMarcajes(usuarioConectado, hoy, hoy));

                if (marcajesResult.Success)
                {
                    ShowHistory = marcajesResult.Result.ShowHistory;

                    // On version-9 servers the history button also requires the REGISTRO_JORNADA
                    // permission. This can only turn a true server value off, never turn it on.
                    if (ShowHistory && ValidatorsHelpers.IsRequiredFromVersion9())
                    {
                        ShowHistory = PermisosSettings.REGISTRO_JORNADA;
                    }

                    var marcajesDelDia = marcajesResult.Result.Marcajes;

                    // With no punches the method returns early and leaves ListParesMarcajes as it
                    // was.
                    if (!marcajesDelDia.Any())
                    {
                        SinMarcajes = true;
                        return;
                    }

                    SinMarcajes = false;

                    var listaMarcajesModel = Mapper.Map<List<MarcajeModel>>(marcajesDelDia);

                    // Incidences and tasks are replaced with the local resource objects before
                    // grouping, so the grouped pairs carry them.
                    await RegenerateIncidenciasYTareas(listaMarcajesModel);

                    var listaGrupos = MarcajesHelper.SetupListaMarcajes(listaMarcajesModel);
                    // Only the first group produced by SetupListaMarcajes is shown.
                    if (listaGrupos.Any())
                    {
                        ListParesMarcajes = listaGrupos.ElementAt(0);
                    }
                }
                else
                {
                    // Order of error handling: a non-unauthorized API error shows the server's
                    // message, falling back to the exception text; otherwise connectivity loss
                    // gets its own text; anything else gets the server-connection text.
                    // Unauthorized errors fall through to the later branches.
                    if (marcajesResult.WebApiException is not null && !marcajesResult.WebApiException.IsUnauthorized)
                    {
                        var error = string.IsNullOrEmpty(marcajesResult.WebApiException.Error?.message) ? marcajesResult.WebApiException.Message : marcajesResult.WebApiException.Error?.message;
                        var config = new AlertConfig { Message = error ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR};
                        ShowAlert(config);
                        return;
                    }

                    if (marcajesResult.NoConnectivity)
                    {
                        SinMarcajes = true;
                        var config = new AlertConfig { Message = marcajesResult.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                        ShowAlert(config);
                        return;
                    }

                    SinMarcajes = true;
                    var config2 = new AlertConfig { Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config2);
                }
            }
        }

        /// <summary>
        /// Builds the request inside Task.Run, so the image bytes are read off the calling thread.
        /// </summary>
        private Task<MarcajeRequest> ObtenerObjetoPeticionMarcaje(int pSentidoDePaso)
        {
            return Task.Run(() =>
            {
                Documento documento = null;
                if (Options?.ImagenMediaFile != null)
                {
                    var fileName = Path.GetFileName(Options.ImagenMediaFile.Path);

                    // Removes the compressed marker from the uploaded name; for example
                    // "foto_compressed.jpg" is sent as "foto.jpg".
                    if (fileName.Contains("_compressed"))
                    {
                        fileName = fileName.Replace("_compressed", string.Empty);
                    }

                    documento = new Documento
                    {
                        CodigoInterno = -1,
                        NombreDocumento = fileName,
						Datos = _imageHelper.ObtenerBytes(Options.ImagenMediaFile),
                        ContentType = string.Empty
                    };
                }

                // Task source: the selected task when tasks are mandatory, otherwise the task
                // chosen in the options, otherwise none.
                int? tareaId = null;
                if (PermisosSettings.MARCAJE_TAREA_OBLIGADA)
                {
                    tareaId = TareaSelected?.Id;
                }
                else if (Options != null && Options.Tarea != null)
                {
                    tareaId = Options.Tarea.Id;
                }

                // Coordinates are the last values stored by OnPositionChanged, or 0 if no update
                // has arrived, for example when geolocation is not required.
                return new MarcajeRequest
                {
                    UsuarioId = UsuarioSettings.ID,
                    IncidenciaId = Options?.Incidence?.Id,
                    TareaId = tareaId,
                    Comentario = Options?.Comment,
                    Documento = documento,
                    SentidoDePasoId = pSentidoDePaso,
                    Coordenadas = new TempoMobile.WebClient.PCL.Models.GeoLocalizacionModel
                    {
                        Latitud = Latitud,
                        Longitud = Longitud,
                        Precision = PositionAccuracy
                    }
                };
            });
        }

        private async Task In()
        {
            // An entry has no further precondition beyond the shared validation.
            if (!await CheckValidAndReadyMarcaje((int)SentidosDePaso.Entrada)) { return; }

            await RealizarMarcaje((int)SentidosDePaso.Entrada);
        }

        private async Task Out()
        {
            // Exit is rejected silently while disabled by the task rules, before the busy flag is
            // touched.
            if (!EnabledSalida) { return; }

            if (!await CheckValidAndReadyMarcaje((int)SentidosDePaso.Salida)) { return; }

            await RealizarMarcaje((int)SentidosDePaso.Salida);
        }

        /// <summary>
        /// Sets IsBusy and leaves it set on success for RealizarMarcaje to clear; every failing
        /// path clears it before returning false. Checks run in order: activate the locator if
        /// needed, Validate, re-check the permission, then the mandatory task.
        /// </summary>
        private async Task<bool> CheckValidAndReadyMarcaje(int sentidoDePaso)
        {
            if (IsBusy) { return false; }
            IsBusy = true;

            if (GeolocalizacionVisibility && !_geolocalizacionCorrecta)
            {
                await ActivarGeolocalizacion();
            }

            Validate();
            if (!IsValid)
            {
                string resultTitle = TMSettings.Textos.ERROR;
                // The "still geolocating" error is shown without a title; every other error uses
                // the error title.
                if (Errors.First().Equals(TMSettings.Textos.GEOLOCALIZANDO[^1] == '¿' ? TMSettings.Textos.GEOLOCALIZANDO[0..^1] : TMSettings.Textos.GEOLOCALIZANDO))
                {
                    resultTitle = string.Empty;
                }

                ShowAlert(Errors.First(), resultTitle, TMSettings.Textos.ACEPTAR);
                IsBusy = false;
                return false;
            }

            if (GeolocalizacionVisibility)
            {
                // Re-requests the permission. If it is granted but no accurate fix exists, the
                // punch is refused with a not-allowed alert.
                await ValidarGeolocalizacionActiva();

                if (locationStatus && !_geolocalizacionCorrecta)
                {
                    LocationMessage = TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA;
                    ShowAlert(TMSettings.Textos.GEOLOCALIZACION_NO_PERMITIDA, TMSettings.Textos.GEOLOCALIZACION_ERROR, TMSettings.Textos.ACEPTAR);
                    IsBusy = false;
                    return false;
                }
            }

            // The mandatory task applies only to entries; exits pass this check without a task.
            if (PermisosSettings.MARCAJE_TAREA_OBLIGADA && sentidoDePaso == (int)SentidosDePaso.Entrada && TareaSelected is null)
            {
                ShowAlert(TMSettings.Textos.MARCAJE_TAREA_OBLIGADA, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                IsBusy = false;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception while building or sending is reported to crash reporting and leaves the
        /// response null. A null response just clears IsBusy and shows no alert.
        /// </summary>
        private async Task RealizarMarcaje(int sentidoDePaso)
        {
            IsBusy = true;
            WebClientResult response = null;

            using (ShowLoading(TMSettings.Textos.REALIZANDO_MARCAJE))
            {
                try
                {
                    var peticion = await ObtenerObjetoPeticionMarcaje(sentidoDePaso);
                    response = await _marcajesService.RealizarMarcajeAsync(peticion);
                }
                catch (Exception ex)
                {
                    Core.CrashReporting.CrashReport.Instance.Send(ex);
                }

                if (response == null)
                {
                    IsBusy = false;
                    return;
                }

                if (response.Success)
                {
                    // The compressed temporary image is deleted only after a successful punch, so
                    // it can still be resent after a failure.
                    if (Options != null && Options.ImagenMediaFile != null && Options.ImagenMediaFile.Path.Contains("_compressed"))
                    {
						_imageHelper.Eliminar(Options.ImagenMediaFile.Path);
                    }

                    // The form is cleared before reloading so the list refresh runs with no
                    // leftover options or task.
                    ResetFormulario();
                    await LoadMarcajesDelDia();
                }
                else if (response.WebApiException is not null && !response.WebApiException.IsUnauthorized)
                {
                    var error = string.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;
                    var config = new AlertConfig { Message = error ?? string.Empty, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }
                else if (response.NoConnectivity)
                {
                    var config = new AlertConfig { Message = response.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET, Title = TMSettings.Textos.ERROR, OkText = TMSettings.Textos.ACEPTAR };
                    ShowAlert(config);
                }

                IsBusy = false;
            }
        }

        private void ResetFormulario()
        {
            Options = null;
            TareaSelected = null;
            EstablecerTextosDeLaPantalla();
            EntryHasOptions = false;
            EnabledSalida = true;
        }

        /// <summary>
        /// Stops the clock and drops back to placeholder texts until the server time is fetched
        /// again.
        /// </summary>
        private void DetenerReloj()
        {
            _reloj.Detener();
            _fechaHoraServidorDisponible = false;
            EstablecerFechaHora();
        }

        private void GetCultureUsuarioConectado()
        {
            // Uses the user's language when connected, otherwise the "ES" culture; it is read
            // once, in the constructor.
            _cultureUsuarioConectado = UsuarioSettings.CONECTADO ? new CultureInfo(UsuarioSettings.IDIOMA) : new CultureInfo("ES");
        }

        /// <summary>
        /// Shows the server-based time only after a successful fetch. For example, 14:05 on a date
        /// is shown as "14:05", with the long date pattern ("D") in the user's culture.
        /// </summary>
        private void EstablecerFechaHora()
        {
            if (_fechaHoraServidorDisponible && _fechaHora > DateTime.MinValue)
            {
                Hour = _fechaHora.ToString("HH:mm");
                Date = _fechaHora.ToString("D", _cultureUsuarioConectado);
            }
            else
            {
                Hour = "-- : --";
                Date = string.Empty;
            }
        }

        /// <summary>
        /// Does nothing while busy or when not authenticated. On success it seeds _reloj with the
        /// server time, and later ticks reach the screen through OnClockChanged.
        /// </summary>
        private async Task RecargarHoraServidor()
        {
            if (IsBusy) { return; }

            if (UsuarioSettings.AUTENTICADO)
            {
                IsBusy = true;
                // The dialog is stored in the field as well as disposed by the using block, so
                // CloseDialog can hide it on failure.
                using (dialog = ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                {
                    var marcajesResult = await WebClientCaller.ExecuteAction(() => _marcajesService.ObtenerFechaHoraServidorAsync());

                    if (marcajesResult.Success)
                    {
                        _fechaHoraServidorDisponible = true;
                        _fechaHora = marcajesResult.Result;
                        _reloj.Iniciar(marcajesResult.Result);
                        EstablecerFechaHora();
                    }
                    else
                    {
                        // IsBusy is cleared before the retry sheet so the nested
                        // RecargarHoraServidor call from Retry is not blocked by its own busy
                        // check. Each failed retry nests another call until the user cancels or a
                        // fetch succeeds.
                        IsBusy = false;
                        DetenerReloj();
                        // The message comes from the API error text, then the exception message,
                        // or the server-connection text when there is no API exception.
                        string message = marcajesResult.WebApiException != null ? string.IsNullOrEmpty(marcajesResult.WebApiException.Error?.message) ? marcajesResult.WebApiException.Message : marcajesResult.WebApiException.Error?.message : TMSettings.Textos.SIN_CONEXION_SERVIDOR;
                        await ReintentarRecargaDeDatosDialog(message);
                    }
                }
                IsBusy = false;
            }
        }

        /// <summary>
        /// Closes the loading dialog first so the sheet is not hidden behind it. Any choice other
        /// than Retry simply ends.
        /// </summary>
        private async Task ReintentarRecargaDeDatosDialog(string mensaje)
        {
            CloseDialog();
            string cancel = TMSettings.Textos.CANCELAR;
            string destruction = null;
            string retry = TMSettings.Textos.REINTENTAR;

            // Sheet with a cancel button, no destructive button, and a single Retry option.
            string result = await UserDialogs.Instance.ActionSheetAsync(mensaje, cancel, destruction, null, retry);

            if (result.Equals(retry))
            {
                await RecargarHoraServidor();
            }
        }

        private void CloseDialog()
        {
            if (dialog != null && dialog.IsShowing)
            {
                dialog.Hide();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Runs only for authenticated users and only until the permission has been refused once.
        /// On grant it sets 100 m desired accuracy, attaches the handlers and starts listening if
        /// not already listening. On refusal it stops the locator and alerts.
        /// </summary>
        private async Task ActivarGeolocalizacion()
        {
            if (!UsuarioSettings.AUTENTICADO) { return; }
            if (_permisoGeolocalizacionSolicitado) { return; }

            locationStatus = await DevicePermissionsManager.GrantPermissionsAsync<SMPermisoGeolocalizacion>();

            if (locationStatus)
            {
                LocationMessage = TMSettings.Textos.GEOLOCALIZANDO[^1] == '¿' ? TMSettings.Textos.GEOLOCALIZANDO[0..^1] : TMSettings.Textos.GEOLOCALIZANDO;
                Plugin.Geolocator.CrossGeolocator.Current.DesiredAccuracy = 100;
                Plugin.Geolocator.CrossGeolocator.Current.PositionChanged += OnPositionChanged;
                Plugin.Geolocator.CrossGeolocator.Current.PositionError += OnPositionError;
                if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                {
                    await Plugin.Geolocator.CrossGeolocator.Current.StartListeningAsync(_LOCATOR_TIEMPO_MINIMO, _LOCATOR_DISTANCIA_MINIMA);
                }
            }
            else
            {
                _permisoGeolocalizacionSolicitado = true;
                await Plugin.Geolocator.CrossGeolocator.Current.StopListeningAsync();
                LocationMessage = TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA;
                ShowAlert(TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA, TMSettings.Textos.GEOLOCALIZACION_ERROR, TMSettings.Textos.ACEPTAR);
            }
        }

        /// <summary>
        /// Refreshes only locationStatus; it does not start or stop the locator.
        /// </summary>
        private async Task ValidarGeolocalizacionActiva()
        {
            locationStatus = await DevicePermissionsManager.GrantPermissionsAsync<SMPermisoGeolocalizacion>();
        }

        /// <summary>
        /// Acts only when geolocation is required. Clearing _geolocalizacionCorrecta makes the next
        /// appearance or resume start the locator again.
        /// </summary>
        private async Task DesactivarGeolocalizacion()
        {
            if (GeolocalizacionVisibility)
            {
                _geolocalizacionCorrecta = false;
                Plugin.Geolocator.CrossGeolocator.Current.PositionChanged -= OnPositionChanged;
                Plugin.Geolocator.CrossGeolocator.Current.PositionError -= OnPositionError;
                if (Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                {
                    await Plugin.Geolocator.CrossGeolocator.Current.StopListeningAsync();
                }
            }
        }

        /// <summary>
        /// A fix counts as accurate when accuracy truncated to an int is at most 500: 480.7 becomes
        /// 480 and passes, 500.9 becomes 500 and passes, 501.2 fails. Once set, the flag stays true
        /// despite later poorer fixes until an error or deactivation clears it.
        /// </summary>
        private void OnPositionChanged(object sender, Plugin.Geolocator.Abstractions.PositionEventArgs e)
        {
            if ((int)e.Position.Accuracy <= 500)
            {
                _geolocalizacionCorrecta = true;
            }

            _lastPosition = e.Position;
            Latitud = e.Position.Latitude;
            Longitud = e.Position.Longitude;
            Altitud = e.Position.Altitude;
            PositionAccuracy = (int)e.Position.Accuracy;
            // Shows the accuracy in metres, for example "Precision: 35m" using the localized
            // prefix.
            LocationMessage = $"{TMSettings.Textos.PRECISION}: {PositionAccuracy}m";
        }

        private void OnPositionError(object sender, Plugin.Geolocator.Abstractions.PositionErrorEventArgs e)
        {
            MostrarErrorGeolocalizacion(e.Error);
        }

        /// <summary>
        /// async void because it runs from an event handler. An alert appears only for
        /// Unauthorized, and any exception while restarting the locator is swallowed.
        /// </summary>
        private async void MostrarErrorGeolocalizacion(GeolocationError error)
        {
            _geolocalizacionCorrecta = false;

            if (error == GeolocationError.Unauthorized)
            {
                ShowAlert(TMSettings.Textos.GEOLOCALIZACION_NO_PERMITIDA, TMSettings.Textos.GEOLOCALIZACION_ERROR, TMSettings.Textos.ACEPTAR);
            }

            LocationMessage = TMSettings.Textos.GEOLOCALIZACION_DESACTIVADA;

            try
            {
                if (!Plugin.Geolocator.CrossGeolocator.Current.IsListening)
                {
                    await Plugin.Geolocator.CrossGeolocator.Current.StartListeningAsync(_LOCATOR_TIEMPO_MINIMO, _LOCATOR_DISTANCIA_MINIMA);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Ignores ticks until the server time is known, then copies the clock value and redraws
        /// the date and time.
        /// </summary>
        private void OnClockChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_fechaHoraServidorDisponible)
            {
                _fechaHora = _reloj.Valor;
                EstablecerFechaHora();
            }
        }

        /// <summary>
        /// Keeps the options subscription and skips the base data refresh on return, so the options
        /// page can send back a model that is then applied. The current Options, possibly null,
        /// seed that page.
        /// </summary>
        private async Task NavigateToEntriesOptions()
        {
            SkipNextBaseDataUpdateOnResume = true;
            _keepMessagingCenterActivated = true;
            await Navigator.PushAsync<MarcajesOpcionesPageVM>(async (vm) =>
            {
                await vm.InitOptionsModel(Options);
            });
        }

        private async Task NavigateToPosition()
        {
            if (_lastPosition != null)
            {
                SkipNextBaseDataUpdateOnResume = true;
                var center = new Position(_lastPosition.Latitude, _lastPosition.Longitude);
                // The map radius is the fix accuracy plus 200 m; for example, 35 m accuracy gives
                // a 235 m radius around the last position.
                var region = MapSpan.FromCenterAndRadius(center, Distance.FromMeters(_lastPosition.Accuracy + 200));

                await Navigator.PushAsync<MapaPageVM>((vm) =>
                {
                    vm.Region = region;
                    vm.ShowCurrentPosition = true;
                });
            }
        }

        /// <summary>
        /// The selector's callback stores the chosen task, updates the button text and disables
        /// exit while a task is selected.
        /// </summary>
        private async Task NavigateToListTareas()
        {
            SkipNextBaseDataUpdateOnResume = true;
            await Navigator.PushAsync<SelectorTareasVM>((vm) =>
            {
                vm.SelectedItem = TareaSelected;
                vm.OnSelectedItem += (object sender, Tarea languageSelected) =>
                {
                    TareaSelected = languageSelected;
                    if (TareaSelected != null)
                    {
                        TareaButtonText = $"{TMSettings.Textos.TAREA}: {TareaSelected.Nombre}";
                    }
                    else
                    {
                        TareaButtonText = TMSettings.Textos.TAREA;
                    }

                    EnabledSalida = TareaSelected == null;
                };
            });
        }

        private async Task NavigateToHistoryListEntries()
        {
            SkipNextBaseDataUpdateOnResume = true;
            await Navigator.PushAsync<MarcajesHistorialViewModel>();
        }

        private async Task NavigateToMarcajeManual() => await Navigator.PushAsync<MarcajesManualVM>();

        /// <summary>
        /// Only punches with the Normal cell type open the editor; any other object or cell type is
        /// ignored.
        /// </summary>
        private async Task NavigateToMarcajeEdicion(object obj)
        {
            SkipNextBaseDataUpdateOnResume = true;

            if (obj is MarcajeModel)
            {
                var model = (MarcajeModel)obj;
                if (model.TipoCeldaMarcaje == eTipoCeldaMarcaje.Normal)
                {
                    await Navigator.PushAsync<MarcajesEdicionViewModel>(vm => { vm.InitParameters(model); });
                }
            }
        }

        /// <summary>
        /// On app resume the server time is fetched again before the labels are refreshed.
        /// </summary>
        protected override async void HandleOnResume(object sender, EventArgs e)
        {
            await RecargarHoraServidor();
            EstablecerTextosDeLaPantalla();
        }

        private void HandleOnPause(object sender, EventArgs e)
        {
            OnPauseEventCommand?.Execute(null);
        }

        /// <summary>
        /// Resume sequence: server time, labels, then the locator if a fix is still required.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            await RecargarHoraServidor();
            EstablecerTextosDeLaPantalla();
            if (GeolocalizacionVisibility && !_geolocalizacionCorrecta)
            {
                await ActivarGeolocalizacion();
            }
        }

        /// <summary>
        /// Mirrors OnAppearingAsync by detaching the pause and clock handlers and stopping the
        /// locator. The options subscription survives only when navigating to the options page.
        /// </summary>
        public async override Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();

            Lifecycle.Instance.OnPause -= HandleOnPause;

            _reloj.PropertyChanged -= OnClockChanged;

            await DesactivarGeolocalizacion();

            if (!_keepMessagingCenterActivated)
            {
                MessagingCenter.Unsubscribe<MarcajesOpcionesModel>(this, "Opciones");
            }

            MessagingCenter.Unsubscribe<MarcajeModel>(this, "MarcajeModel");
        }

        /// <summary>
        /// Marks the entry as having options when any one of incidence, task, non-empty comment or
        /// image is set. It reads Options directly, so it runs only after the message has assigned
        /// it.
        /// </summary>
        private void CheckHasOptions()
        {
            if (Options.Incidence != null ||
                Options.Tarea != null ||
                !string.IsNullOrEmpty(Options.Comment) ||
                Options.ImagenMediaFile != null)
            {
                EntryHasOptions = true;
            }
            else
            {
                EntryHasOptions = false;
            }
        }

        /// <summary>
        /// Mirrors MARCAJE_TAREA_OBLIGADA and is re-evaluated in the constructor and in UpdateUI.
        /// </summary>
        private void ComprobarVisibilidadTareas()
        {
            if (PermisosSettings.MARCAJE_TAREA_OBLIGADA)
            {
                TareaButtonVisibility = true;
            }
            else
            {
                TareaButtonVisibility = false;
            }
        }

        /// <summary>
        /// Mirrors MARCAJE_GEOLOCALIZACION; every geolocation step in this class is gated on the
        /// resulting visibility.
        /// </summary>
        private void ComprobarPermisoGeolocalizacion()
        {
			if (PermisosSettings.MARCAJE_GEOLOCALIZACION)
            {
                GeolocalizacionVisibility = true;
            }
            else
            {
                GeolocalizacionVisibility = false;
            }
		}

		/// <summary>
		/// Compares the chosen incidence and task ids with the current resource lists. An unknown
		/// incidence is removed from Options, and an unknown task clears TareaSelected.
		/// </summary>
		private async Task ComprobarIncidenciasYTareasSeleccionadas()
		{
			if (Options != null)
			{
				if (Options.Incidence != null)
				{
					var listIncidencias = await RecursosService.ObtenerIncidenciasAsync();

					var existeIncidencia = listIncidencias.Any(incidencia => incidencia.Id.Equals(Options.Incidence.Id));

					if (!existeIncidencia)
					{
						Options.Incidence = null;
					}
				}

				if (Options.Tarea != null)
				{
					var listTareas = await RecursosService.ObtenerTareasAsync();

					var existeTarea = listTareas.Any(tarea => tarea.Id.Equals(Options.Tarea.Id));

					if (!existeTarea)
					{
						TareaSelected = null;
					}
				}
			}
		}

		/// <summary>
		/// Regenera la lista de incidencias y tareas <paramref name="listaMarcajesModel"/> usando el la lista de datos locales, 
		/// en lugar de los asociados a los marcajes directamente, con el objetivo de unificar la lista de datos, evitando duplicidad.
		/// </summary>
		/// <param name="listaMarcajesModel">Lista de marcajes a regenerar su incidencias y tareas.</param>
		private async Task RegenerateIncidenciasYTareas(List<MarcajeModel> listaMarcajesModel)
		{
			// Both queries are lazy and are evaluated only by the Any checks and the selections
			// below.
			var marcajesConIncidencias = listaMarcajesModel.Where(marcaje => marcaje.IncidenciaId.HasValue);
			var listaTareasCIs = listaMarcajesModel.Where(marcaje => marcaje.Tarea is not null).Select(marcaje => marcaje.Tarea.Id);

			if (marcajesConIncidencias.Any())
            {
                var incidencias = await _recursosService.ObtenerIncidenciasAsync();

                listaMarcajesModel = listaMarcajesModel.Select(marcaje =>
                {
                    if (marcaje.IncidenciaId.HasValue)
                    {
                        // Matches by id against the locally loaded incidences; a match replaces
                        // the punch's incidence object.
                        var incidencia = incidencias.FirstOrDefault(inc => inc.Id == marcaje.IncidenciaId);
                        if (incidencia is not null)
                        {
                            marcaje.Incidencia = incidencia;
                        }
                        
						// On version-9 servers an unmatched incidence is still shown, rebuilt from
						// the punch's own IncidenciaId and IncidenciaNombre.
						if (ValidatorsHelpers.IsRequiredFromVersion9() && incidencia is null)
						{
							if (marcaje.IncidenciaId.HasValue)
							{
								marcaje.Incidencia = new Incidencia
								{
									Id = marcaje.IncidenciaId.Value,
									Nombre = marcaje.IncidenciaNombre
								};
							}
						}
					}

					return marcaje;
				}).ToList();
			}

			if (listaTareasCIs.Any())
			{
				var tareas = await _recursosService.ObtenerTareasAsync();

				listaMarcajesModel = listaMarcajesModel.Select(marcaje =>
				{
					if (marcaje.Tarea is not null)
					{
						// A task with the same id replaces the punch's task; an unmatched task is
						// left unchanged.
						var tarea = tareas.FirstOrDefault(tar => tar.Id == marcaje.Tarea.Id);
						if (tarea is not null)
						{
							marcaje.Tarea = tarea;
						}
					}

					return marcaje;
				}).ToList();
			}
		}
	}
}
