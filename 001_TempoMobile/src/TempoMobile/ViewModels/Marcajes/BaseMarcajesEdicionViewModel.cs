/*
 * Edits one Marcaje record. It loads the record from the server, lets the user change its
 * incidence, task, comment and attached document through pushed selector pages, and sends an
 * update request on save. OnAppearingAsync loads the record only on the first appearance.
 * CargarOpciones then recomputes visibility and edit rights and rebuilds the Options table on
 * every appearance, so a value picked on a selector page shows when this page returns. LoadMarcaje
 * ends by storing a snapshot of the editable values in OriginalData, and Save sends nothing when
 * the current values match it. Derived view models adjust texts, detail setup, edit rights and the
 * photo fetch through the virtual members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using AutoMapper;
using Microsoft.AppCenter.Crashes;
using FenveRix.Behaviors;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models;
using TempoMobile.Models.Marcajes;
using TempoMobile.ViewModels.Annotationes;
using TempoMobile.ViewModels.Base;
using TempoMobile.Views;
using TempoMobile.Views.Cells;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Position = Xamarin.Forms.Maps.Position;
using Plugin.Media;
using Plugin.Media.Abstractions;
using FenveRix.Controls;
using FenveRix.Helpers;
using TempoMobile.ChangeTracking;
using FenveRix.Extensions;
using Acr.UserDialogs;

namespace TempoMobile.ViewModels.Marcajes
{
    /// <summary>
    /// Abstract base for the edit screens. This class never sets IsValidation, PendienteValidar or
    /// _comprobarCambioDeIncidenciaConDocumento, so they stay false unless a derived view model or
    /// a binding changes them.
    /// </summary>
    public abstract class BaseMarcajesEdicionViewModel : TMBaseViewModel
    {
        /// <summary>
        /// Identifiers passed to the table cell models. The comment and document identifiers are
        /// also keys in OriginalData, while the incidence and task entries there are keyed by
        /// nameof of their name properties.
        /// </summary>
        public const string INCIDENCIA_IDENTIFICADOR = "Incidencia";
        public const string TAREA_IDENTIFICADOR = "Tarea";
        public const string COMENTARIO_IDENTIFICADOR = "Comentario";
        public const string DOCUMENTO_IDENTIFICADOR = "Documento";
        /// <summary>
        /// Sentinel for "no value". A missing document compares as -1, and an incidence or task
        /// counts as selected only when its Id is greater than -1, so ids from 0 upward qualify.
        /// Documents attached from the photo picker are also created with CodigoInterno -1.
        /// </summary>
        private const int ID_CAMPO_NO_SELECCIONADO = -1;

        private IMarcajesService _marcajesService;
        private IRecursosService _recursosService;
        private IDocumentosService _documentosService;
        private IImageHelper _imageHelper;
        private IWebClientCaller _webClientCaller;
        /// <summary>
        /// Builds the validation-state group that InitializeTable appends below the record's own
        /// rows.
        /// </summary>
        protected readonly IAnnotationDetailOptionsStrategy _annotationDetailOptionsStrategy;
        /// <summary>
        /// Snapshot written by SetOriginalValues at the end of a successful LoadMarcaje. It holds
        /// the incidence and task names, the comment and the Documento object itself, and
        /// CheckChanges and ValidarMarcaje compare the current values against it.
        /// </summary>
        protected readonly Dictionary<string, object> OriginalData = new Dictionary<string, object>();
        /// <summary>
        /// Per-row edit rights, true until LoadMarcaje (from server flags) or
        /// ComprobarIncidenciasYTareasSeleccionadas clears them. InitializeTable reads them to
        /// decide whether a row shows a disclosure arrow and gets a click command. Nothing in this
        /// class sets them back to true.
        /// </summary>
        protected bool _puedeModificarIncidencia = true;
        protected bool _puedeModificarTarea = true;
        protected bool _puedeModificarComentario = true;
        protected bool _puedeModificarDocumento = true;

        private MarcajeModel _marcaje;

        public MarcajeModel Marcaje
        {
            get { return _marcaje; }
            set { SetProperty(ref _marcaje, value); }
        }

        public Core.Models.Incidencia IncidenciaSelected
        {
            get => _incidenciaSelected;
            set => SetProperty(ref _incidenciaSelected, value);
        }

        private string locationMessage;
        private string _saveLabel;
        private ItemGroupsViewModel _options;
        
        /// <summary>
        /// Record keys and date copied by InitParameters. LoadMarcaje runs only when at least one
        /// of the two keys has a value.
        /// </summary>
        protected int? _idEtempo;
        private int? _idMillenium;
        protected DateTime _fecha;
        /// <summary>
        /// User id taken from settings when InitParameters runs. Only the newer ObtenerMarcaje call
        /// uses it; the other calls read the connected user again at load time.
        /// </summary>
        protected int _usuarioId;

        private bool _tareaVisibility;
        private bool _incidencesVisibility;
        /// <summary>
        /// Keeps LoadMarcaje to the first appearance, so returning from a selector page does not
        /// overwrite the user's pending edits with server data.
        /// </summary>
        private bool _firstLoad;
        private string _incidenciaName;
        private string _tareaName;
        private string _comentario;
        private Core.Models.Incidencia _incidenciaSelected;
        private Core.Models.Tarea _tareaSelected;
        private Documento _documento;
        private MediaFile _mediaFile;
        private MediaFile _mediaFileThumb;
        /// <summary>
        /// Toggled by ShowListHistorico and passed to the options strategy to show or hide the
        /// history list.
        /// </summary>
        private bool _visibleListHistorico = false;
        private Command showToListHistoricoCommand;
        private Command showMapCommand;

        public string IncidenciaName
        {
            get => _incidenciaName;
            set => SetProperty(ref _incidenciaName, value);
        }

        public Core.Models.Tarea TareaSelected
        {
            get => _tareaSelected;
            set => SetProperty(ref _tareaSelected, value);
        }

        public string TareaName
        {
            get => _tareaName;
            set => SetProperty(ref _tareaName, value);
        }

        public string Comentario
        {
            get => _comentario;
            set => SetProperty(ref _comentario, value, COMENTARIO_IDENTIFICADOR);
        }

        public bool IncidencesVisibility
        {
            get => _incidencesVisibility;
            set => SetProperty(ref _incidencesVisibility, value);
        }

        public bool TareaVisibility
        {
            get => _tareaVisibility;
            set => SetProperty(ref _tareaVisibility, value);
        }

        public string SaveLabel
        {
            get => _saveLabel;
            set => SetProperty(ref _saveLabel, value);
        }

        public ICommand SaveCommand { get; private set; }

        public bool IsMarcajeGeo
        {
            get => isMarcajeGeo;
            set => SetProperty(ref isMarcajeGeo, value);
        }

        public bool IsMarcaje
        {
            get => isMarcaje;
            set => SetProperty(ref isMarcaje, value);
        }

        public string LocationMessage
        {
            get => locationMessage;
            set => SetProperty(ref locationMessage, value);
        }

        protected bool isMarcajeGeo = false;
        protected bool isMarcaje = true;

        public ICommand NavigateToListIncidencesCommand { get; private set; }
        public ICommand NavigateToListTareasCommand { get; private set; }
        public ICommand NavigateToEditorCommand { get; private set; }
        public ICommand AttachDocumentoCommand { get; private set; }

        public ItemGroupsViewModel Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value); }
        }

        /// <summary>
        /// Plain field assignment with no change notification. The document cell reflects a new
        /// value only when InitializeTable runs again, which CargarOpciones does on the next
        /// appearance.
        /// </summary>
        public Documento Documento
        {
            get => _documento;
            set => _documento = value;
        }

        /// <summary>
        /// Set by the photo selector callback. The update request itself sends only Documento.
        /// </summary>
        public MediaFile ImagenMediaFile
        {
            get => _mediaFile;
            set => _mediaFile = value;
        }

        public MediaFile ImagenMediaFileThumb
        {
            get => _mediaFileThumb;
            set => _mediaFileThumb = value;
        }

        private bool isValidation;
        public bool IsValidation
        {
            get => isValidation;
            set => SetProperty(ref isValidation, value);
        }
        
        /// <summary>
        /// Commands are created lazily on first access and reused afterwards.
        /// </summary>
        public Command ShowListHistoricoCommand => showToListHistoricoCommand ?? (showToListHistoricoCommand = new Command(ShowListHistorico));

        public Command ShowMapCommand => showMapCommand ?? (showMapCommand = new Command(async () => { await ShowMapAsync(); }));

        private bool showValidationOptions;
        public bool ShowValidationOptions
        {
            get => showValidationOptions;
            set => SetProperty(ref showValidationOptions, value);
        }

        /// <summary>
        /// One of three conditions LoadMarcaje requires before it sets ShowValidationOptions.
        /// </summary>
        public bool PendienteValidar { get; set; }
        private bool _canModifyDocument;
        public bool CanModifyDocument
        {
            get
            {
                return _canModifyDocument;
            }
            set { SetProperty(ref _canModifyDocument, value); }
        }

        private bool _canModifyComment;
        public bool CanModifyComment
        {
            get
            {
                return _canModifyComment;
            }
            set { SetProperty(ref _canModifyComment, value); }
        }
        /// <summary>
        /// False by default. While it stays false, ValidarMarcaje accepts every save without
        /// checking the incidence-versus-document rule.
        /// </summary>
        protected bool _comprobarCambioDeIncidenciaConDocumento;

        /// <summary>
        /// Services are resolved from the Autofac container rather than injected. Every command
        /// wraps an async method in a lambda so the command itself stays synchronous.
        /// </summary>
        public BaseMarcajesEdicionViewModel() : base(true)
        {
            _marcajesService = Bootstrapper.Container.Resolve<IMarcajesService>();
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
            _documentosService = Bootstrapper.Container.Resolve<IDocumentosService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            _annotationDetailOptionsStrategy = Bootstrapper.Container.Resolve<IAnnotationDetailOptionsStrategy>();

            _firstLoad = true;

            // Stays true until LoadMarcaje finishes, whether loading succeeded or failed.
            IsBusy = true;

            SaveCommand = new Command(async () => { await Save(); });
            NavigateToListIncidencesCommand = new Command(async () => { await NavigateToListIncidences(); });
            NavigateToListTareasCommand = new Command(async () => { await NavigateToListTareas(); });
            NavigateToEditorCommand = new Command(async () => { await NavigateToEditor(); });
            AttachDocumentoCommand = new Command(async () => { await NavigateToPickPhoto(); });
        }

        /// <summary>
        /// Texts are set first so the title is present before any loading dialog appears.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            EstablecerTextosDeLaPantalla();

            // Without InitParameters both keys are null, so nothing is loaded, but CargarOpciones
            // still builds the table from empty values.
            if (_idEtempo.HasValue || _idMillenium.HasValue)
            {
                if (_firstLoad)
                {
                    await LoadMarcaje();
                }

                _firstLoad = false;
            }

            // Runs on every appearance, after the first load, because it depends on the loaded
            // Marcaje and on names chosen in selector pages.
            await CargarOpciones();
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
        }

        /// <summary>
        /// On resume only the texts are refreshed; the record is not reloaded.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Must be called before the page appears, because OnAppearingAsync decides from these keys
        /// whether to load anything.
        /// </summary>
        public void InitParameters(MarcajeModel model)
        {
            _idEtempo = model.IdEtempo;
            _idMillenium = model.IdMillenium;
            _fecha = model.Fecha;
            _usuarioId = UsuarioSettings.ID;
        }

        protected virtual void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.EDITAR_MARCAJE;
            SaveLabel = TMSettings.Textos.GUARDAR;
            LocationMessage = TMSettings.Textos.LOCALIZACION;
        }

        /// <summary>
        /// Save runs three gates in order. CheckChanges must report Changed, ValidarMarcaje must
        /// pass, and then the request goes to the server. Each failed gate shows its own alert and
        /// returns without sending.
        /// </summary>
        protected virtual async Task Save()
        {
            if (CheckChanges() == eChangeStatus.Changed)
            {
                if (ValidarMarcaje())
                {
                    using (ShowLoading(TMSettings.Textos.GUARDANDO))
                    {
                        // The request combines the record keys from Marcaje with the current
                        // editable values, not the snapshot.
                        MarcajeUpdateRequest request = await ObtenerObjetoPeticionUpdateMarcaje();
                        WebClientResult result = await _marcajesService.UpdateMarcaje(request);
                        if (result.Success)
                        {
                            // PopAsync(1) returns to the previous page, and ExecuteAction on that
                            // page's view model receives the record date, for example to refresh
                            // the matching day.
                            await (await Navigator.PopAsync(1)).To.ExecuteAction(request.Fecha);
                        }
                        else if (result.WebApiException != null && !result.WebApiException.IsUnauthorized)
                        {
                            // Prefers the message inside the API error body and falls back to the
                            // exception's own Message when that is null or empty. An unauthorized
                            // error falls through every branch here, so this method shows no alert
                            // for it.
                            var mensaje = String.IsNullOrEmpty(result.WebApiException.Error?.message) ? result.WebApiException.Message : result.WebApiException.Error?.message;

                            var alertConfig = new AlertConfig
                            {
                                Message = mensaje ?? String.Empty,
                                Title = TMSettings.Textos.ERROR,
                                OkText = TMSettings.Textos.ACEPTAR
                            };
                            ShowAlert(alertConfig);
                        }
                        else if (result.NoConnectivity)
                        {
                            // The connectivity alert distinguishes an unreachable server from a
                            // missing internet connection.
                            var alertConfig = new AlertConfig
                            {
                                Message = result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                                Title = TMSettings.Textos.ERROR,
                                OkText = TMSettings.Textos.ACEPTAR
                            };
                            ShowAlert(alertConfig);
                        }

                        // IsBusy is cleared inside the loading scope on every outcome, including
                        // failure.
                        IsBusy = false;
                    }
                }
                else
                {
                    // The only reason ValidarMarcaje returns false is a new document attached
                    // without changing the incidence, so the alert text covers that case.
                    var alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.OBLIGADO_CAMBIAR_INCIDENCIA,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
            }
        }

        /// <summary>
        /// Returns Changed when any snapshot value differs from the current one. For example, an
        /// original document with CodigoInterno 42 replaced by a freshly picked photo
        /// (CodigoInterno -1) gives 42 != -1, so the result is Changed. An original without a
        /// document counts as changed as soon as Documento is set, whatever its id.
        /// </summary>
        private eChangeStatus CheckChanges()
        {
            eChangeStatus result = eChangeStatus.Unchanged;

            try
            {
                object originalIncidencia = OriginalData[nameof(IncidenciaName)];
                object originalTarea = OriginalData[nameof(TareaName)];
                object originalComment = OriginalData[COMENTARIO_IDENTIFICADOR];
                // Documents are compared by CodigoInterno rather than by reference, so reselecting
                // the original document counts as unchanged.
                int originalDocId = OriginalData[DOCUMENTO_IDENTIFICADOR] != null ? ((Documento)OriginalData[DOCUMENTO_IDENTIFICADOR]).CodigoInterno : ID_CAMPO_NO_SELECCIONADO;
                int newDocId = Documento != null ? Documento.CodigoInterno : ID_CAMPO_NO_SELECCIONADO;

                // The string casts make these value comparisons. A null original and an empty
                // current name therefore differ, and because CargarOpciones can set IncidenciaName
                // or TareaName to an empty string after the snapshot is taken, such a clear counts
                // as a change.
                if ((string)originalIncidencia != IncidenciaName || (string)originalTarea != TareaName || (string)originalComment != Comentario ||
                    OriginalData[DOCUMENTO_IDENTIFICADOR] != null && originalDocId != newDocId ||
                    OriginalData[DOCUMENTO_IDENTIFICADOR] == null && Documento != null)
                {
                    result = eChangeStatus.Changed;
                }
                else
                {
                    // The "no changes" alert is shown from here, so Save just returns afterwards
                    // without showing anything else.
                    var alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.SIN_CAMBIOS_TEXT,
                        Title = TMSettings.Textos.INFORMACION,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
            }
            catch (Exception e)
            {
                // A missing key, for example when SetOriginalValues never ran because loading
                // failed, throws KeyNotFoundException. The error is reported to App Center Crashes
                // and the result stays Unchanged, so Save sends nothing.
                Crashes.TrackError(e);
            }

            return result;
        }

        /// <summary>
        /// Uses the same document comparison as CheckChanges and returns false only when the
        /// permission flag is on, a new or different document was attached, and the incidence name
        /// still equals the original.
        /// </summary>
        private bool ValidarMarcaje()
        {
            if (!_comprobarCambioDeIncidenciaConDocumento) return true;
            bool result = true;

            object originalIncidencia = OriginalData[nameof(IncidenciaName)];
            int originalDocId = OriginalData[DOCUMENTO_IDENTIFICADOR] != null ? ((Documento)OriginalData[DOCUMENTO_IDENTIFICADOR]).CodigoInterno : ID_CAMPO_NO_SELECCIONADO;
            int newDocId = Documento != null ? Documento.CodigoInterno : ID_CAMPO_NO_SELECCIONADO;

            bool adjuntoAlgoNuevo = OriginalData[DOCUMENTO_IDENTIFICADOR] != null && originalDocId != newDocId ||
                                    OriginalData[DOCUMENTO_IDENTIFICADOR] == null && Documento != null;
            bool cambiadoLaIncidencia = ((string)originalIncidencia != IncidenciaName);

            // For example, with the permission flag on, picking a new photo while leaving the
            // incidence as loaded gives adjuntoAlgoNuevo true and cambiadoLaIncidencia false, so
            // the save is refused.
            if (TMSettings.PermisosSettings.CONSULTA_MOVIMIENTOS_OBLIGAR_CAMBIAR_INCIDENCIA_ADJUNTAR_DOCUMENTOS &&
                    adjuntoAlgoNuevo == true && cambiadoLaIncidencia == false)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Fetches the record, optionally its document thumbnail, maps it to MarcajeModel and
        /// copies its values into the editable properties. It then derives the edit rights and
        /// snapshots the values. The order matters: the edit-right checks read Marcaje, and the
        /// snapshot must come last to hold the loaded values.
        /// </summary>
        protected async Task LoadMarcaje()
        {
            int usuarioConectado = TMSettings.UsuarioSettings.ID;
            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                // System.Version compares each component in turn, so an API version of 8.4.0 is
                // below 9.0.0 and takes the older call. A malformed version string makes the
                // Version constructor throw.
                var version = new Version(Core.Helpers.VersionSettings.ApiAssemblyVersion);
                var apiVersion9 = new Version(9, 0, 0);
                WebClientResult<Marcaje> resultMarcaje;
                if (version >= apiVersion9)
                {
                    // From API 9 on, the two validation view models still use the older call with
                    // the connected user and no date. Every other subclass uses the newer call
                    // with the user captured in InitParameters and the record date.
                    if (this.GetType() == typeof(MarcajesEdicionValidacionViewModel) || this.GetType() == typeof(MarcajesEdicionConsultaValidacionesViewModel))
                    {
                        resultMarcaje = await WebClientCaller.ExecuteAction(
                            () => _marcajesService.ObtenerMarcaje_old(usuarioConectado, _idEtempo, _idMillenium));
                    }
                    else
                    {
                        resultMarcaje = await WebClientCaller.ExecuteAction(
                            () => _marcajesService.ObtenerMarcaje(_usuarioId, _idEtempo, _idMillenium, _fecha));
                    }
                }
                else
                {
                    resultMarcaje = await WebClientCaller.ExecuteAction(
                        () => _marcajesService.ObtenerMarcaje_old(usuarioConectado, _idEtempo, _idMillenium));
                }

                if (resultMarcaje.Success)
                {
                    var marcaje = resultMarcaje.Result;
                    if (marcaje.Documento != null)
                    {
                        // Only a thumbnail is downloaded. If the download fails, the document
                        // keeps whatever Datos the server sent, and InitializeTable shows no
                        // preview when that is empty.
                        WebClientResult<byte[]> resultadoDescargaArchivo = await WebClientCaller.ExecuteAction(
                            () => _documentosService.GetDocumentoThumbnailAsync(usuarioConectado, marcaje.Documento.Identificador));
                        if (resultadoDescargaArchivo.Success)
                        {
                            marcaje.Documento.Datos = resultadoDescargaArchivo.Result;
                        }
                    }

                    // Mapping happens after the thumbnail bytes are set, so the model's document
                    // carries them.
                    MarcajeModel modelMarcaje = Mapper.Map<MarcajeModel>(marcaje);
                    // Swaps the mapped incidence and task for instances from the local catalogues
                    // so that selector pages can match them by Id.
                    await RegenerateModelIncidenciasYTareas(modelMarcaje);

                    // Server-side disable flags only ever clear edit rights here. They are applied
                    // before InitializeTable runs in CargarOpciones.
                    if (marcaje.DeshabilitarIncidencia)
                    {
                        _puedeModificarIncidencia = false;
                    }

                    if (marcaje.DeshabilitarTarea)
                    {
                        _puedeModificarTarea = false;
                    }

                    // SetDetalleMarcaje runs right after Marcaje is assigned, so an override can
                    // read the loaded record.
                    Marcaje = modelMarcaje;
                    SetDetalleMarcaje();

                    // Each editable property is copied only when the record has a value. A null
                    // leaves the property as it was, which on a first load is its default.
                    if (Marcaje.Incidencia != null)
                    {
                        IncidenciaSelected = Marcaje.Incidencia;
                        IncidenciaName = Marcaje.Incidencia.Nombre;
                    }

                    if (Marcaje.Tarea != null)
                    {
                        TareaSelected = Marcaje.Tarea;
                        TareaName = Marcaje.Tarea.Nombre;
                    }

                    if (Marcaje.Documento != null)
                    {
                        Documento = Marcaje.Documento;
                    }

                    if (Marcaje.Comentario != null)
                    {
                        Comentario = Marcaje.Comentario;
                    }

                    // Enables the map only for records that carry coordinates. ShowMapAsync checks
                    // the same condition again.
                    IsMarcajeGeo = Marcaje.Coordenadas != null;

                    // Both checks read Marcaje.Estado and Justificado, so they must follow the
                    // assignment of Marcaje.
                    CanModifyDocument = CheckCanModifyDocument();
                    CanModifyComment = CheckCanModifyComment();
                    // Validation options need all three: validation mode, a pending state, and
                    // PendienteValidar.
                    ShowValidationOptions = IsValidation && EstadoAnotacionETempoExtensions.Ids(EstadoAnotacionETempo.EstadosPendientes).Contains(Marcaje.Estado) && PendienteValidar;

                    Version apiVersion30 = new Version(3, 0, 0);
                    if (version >= apiVersion30)
                    {
                        // The photo fetch is started without awaiting, so loading finishes without
                        // waiting for it. In this class GetImageAsync does nothing unless a
                        // subclass overrides it.
                        Task.Run(async () =>
                        {
                            await GetImageAsync(marcaje.PersonaCI);
                        });
                    }

                    // The snapshot is taken only on success. After a failed load OriginalData
                    // stays empty, which makes CheckChanges fall into its catch branch.
                    SetOriginalValues();
                }
                else
                {
                    // Any failed load closes this page and reports a server connection error,
                    // whatever the actual cause.
                    await Navigator.PopAsync(1);

                    var alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }

                IsBusy = false;
            }
        }

        /// <summary>
        /// Hook for subclasses to read extra details once Marcaje is set. It does nothing here.
        /// </summary>
        protected virtual void SetDetalleMarcaje() { }

        /// <summary>
        /// Builds the update request off the UI thread. Incidence and task ids are null when
        /// nothing is selected, and the direction, coordinates and date come unchanged from the
        /// loaded record.
        /// </summary>
        private Task<MarcajeUpdateRequest> ObtenerObjetoPeticionUpdateMarcaje()
        {
            return Task.Run(() =>
            {
                return new MarcajeUpdateRequest
                {
                    IdEtempo = Marcaje.IdEtempo,
                    IdMillenium = Marcaje.IdMillenium,
                    UsuarioId = TMSettings.UsuarioSettings.ID,
                    IncidenciaId = IncidenciaSelected?.Id,
                    TareaId = TareaSelected?.Id,
                    SentidoId = (int)Marcaje.SentidoPaso,
                    Comentario = Comentario,
                    Documento = Documento,
                    Coordenadas = Marcaje.Coordenadas,
                    Fecha = Marcaje.Fecha
                };
            });
        }

        /// <summary>
        /// Clear before Add is required, because Dictionary.Add throws on a duplicate key if this
        /// runs again.
        /// </summary>
        private void SetOriginalValues()
        {
            OriginalData.Clear();
            OriginalData.Add(nameof(IncidenciaName), IncidenciaName);
            OriginalData.Add(nameof(TareaName), TareaName);
            OriginalData.Add(COMENTARIO_IDENTIFICADOR, Comentario);
            OriginalData.Add(DOCUMENTO_IDENTIFICADOR, Documento);
        }

        /// <summary>
        /// For an incidence, the model's IncidenciaId is looked up in the catalogue. For a task,
        /// the model must already hold a Tarea object, whose Id is then looked up. A catalogue
        /// match replaces the model's object; otherwise the object is left unchanged.
        /// </summary>
        private async Task RegenerateModelIncidenciasYTareas(MarcajeModel marcajeModel)
        {
            if (marcajeModel.IncidenciaId.HasValue)
            {
                IEnumerable<Core.Models.Incidencia> incidencias = await _recursosService.ObtenerIncidenciasAsync();
                var incidenciaExistente = incidencias.FirstOrDefault(inc => inc.Id == marcajeModel.IncidenciaId);
                if (incidenciaExistente != null)
                {
                    marcajeModel.Incidencia = incidenciaExistente;
                }
                // Under version 9 rules an incidence missing from the local catalogue is rebuilt
                // from its id and name, so the row can still display it.
                if (ValidatorsHelpers.IsRequiredFromVersion9() && incidenciaExistente == null)
                {
                    if (marcajeModel.IncidenciaId.HasValue)
                    {
                        marcajeModel.Incidencia = new Core.Models.Incidencia { Id = marcajeModel.IncidenciaId.Value, Nombre = marcajeModel.IncidenciaNombre };
                    }
                }
            }

            if (marcajeModel.Tarea != null)
            {
                IEnumerable<Core.Models.Tarea> tareas = await _recursosService.ObtenerTareasAsync();
                var tareaSeleccionada = tareas.FirstOrDefault(tar => tar.Id == marcajeModel.Tarea.Id);
                if (tareaSeleccionada != null)
                {
                    marcajeModel.Tarea = tareaSeleccionada;
                }
            }
        }

        /// <summary>
        /// Rebuilds Options from scratch from the current fields. It must run again after any
        /// change to names, documents, edit rights or the history toggle, because the cells copy
        /// values instead of binding to them.
        /// </summary>
        protected void InitializeTable()
        {
            var incidencia = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.INCIDENCIA,
            new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.INCIDENCIA,
                SecondaryLabel = IncidenciaName,
                DisclosureVisibility = _puedeModificarIncidencia,
                ClickCommand = _puedeModificarIncidencia ? NavigateToListIncidencesCommand : null
            }, typeof(SMLinearTextCell));

            var tarea = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.TAREA,
                new SMLinearTextCellModel(TAREA_IDENTIFICADOR)
                {
                    MainLabel = TMSettings.Textos.TAREA,
                    SecondaryLabel = TareaName,
                    DisclosureVisibility = _puedeModificarTarea,
                    ClickCommand = _puedeModificarTarea ? NavigateToListTareasCommand : null
                }, typeof(SMLinearTextCell));

            var comentario = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.COMENTARIO,
                new SMLinearTextCellModel(COMENTARIO_IDENTIFICADOR)
                {
                    MainLabel = TMSettings.Textos.COMENTARIO,
                    SecondaryLabel = Comentario,
                    DisclosureVisibility = _puedeModificarComentario,
                    ClickCommand = _puedeModificarComentario ? NavigateToEditorCommand : null
                }, typeof(SMLinearTextCell));

            var documento = new SMLinearTextCellAndImageModel(DOCUMENTO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.DOCUMENTO
            };

            // A document counts as present only when it has bytes. A document without bytes falls
            // to the empty branch.
            if (Documento != null && Documento.Datos != null && Documento.Datos.Length > 0)
            {
                // Content types containing "image/" are previewed from their bytes. Anything else
                // shows the bundled "clip" resource.
                if (Documento.ContentType.Contains("image/"))
                {
                    documento.ImageSource = ImageSource.FromStream(() => new MemoryStream(Documento.Datos));
                }
                else
                {
                    documento.ImageSource = ImageSource.FromResource("clip");
                }
                // A document with data is always clickable so it can be opened, even when
                // CanModifyDocument is false; the selector page receives that flag.
                documento.DisclosureVisibility = true;
                documento.ClickCommand = AttachDocumentoCommand;
            }
            else
            {
                // Without a document, the cell can be clicked only when a document may be added.
                documento.ImageSource = null;
                documento.DisclosureVisibility = CanModifyDocument;
                documento.ClickCommand = CanModifyDocument ? AttachDocumentoCommand : null;
            }

            var itemDocumento = new ItemViewModel<SMLinearTextCellAndImageModel>(TMSettings.Textos.DOCUMENTO, documento,
                typeof(SMLinearTextCellAndImage));

            List<IItemViewModel> marcajeItems = new List<IItemViewModel>();

            // Incidence and task rows are added only when visible, while the comment and document
            // rows are always present, in that order.
            if (IncidencesVisibility)
            {
                marcajeItems.Add(incidencia);
            }

            if (TareaVisibility)
            {
                marcajeItems.Add(tarea);
            }

            marcajeItems.Add(comentario);
            marcajeItems.Add(itemDocumento);

            // Stays null when no record is loaded, in which case the table has a single group with
            // an empty header.
            ItemGroupViewModel itemGroupValidaciones = null;

            var idLabel = string.Empty;

            if (Marcaje != null)
            {
                itemGroupValidaciones =
                    _annotationDetailOptionsStrategy.OpcionesEstadoSolicitud(Marcaje, _visibleListHistorico,
                        ShowListHistoricoCommand, !IsValidation);

                // A record counts as eTempo when it has an eTempo id or its origin is eTempo.
                bool esAnotacionEtempo = Marcaje.IdEtempo.HasValue || Marcaje.Origen == eAplicacion.eTempo;
                // The header shows the request date only for non-eTempo or manual records with a
                // real FechaSolicitud, formatted day/month/year and 24-hour time.
                // DateTime.MinValue is treated as no date.
                if ((!esAnotacionEtempo || Marcaje.Manual) && Marcaje.FechaSolicitud.HasValue && Marcaje.FechaSolicitud.Value != DateTime.MinValue)
                {
                    idLabel = TMSettings.Textos.SOLICITADO + " " + Marcaje.FechaSolicitud.Value.ToString("dd/MM/yyyy HH:mm");
                }
                else
                {
                    idLabel = TMSettings.Textos.OPCIONES_MARCAJE;
                }
            }

            var itemGroupMarcaje = new ItemGroupViewModel(idLabel, marcajeItems);

            var groups = new List<ItemGroupViewModel>();
            groups.Add(itemGroupMarcaje);

            if (itemGroupValidaciones != null)
            {
                groups.Add(itemGroupValidaciones);
            }

            // Assigning a new ItemGroupsViewModel raises the change notification that makes the
            // view redraw.
            Options = new ItemGroupsViewModel(TMSettings.Textos.OPCIONES_MARCAJE)
            {
                Groups = groups
            };
        }

        /// <summary>
        /// Pushes the incidence selector with the current choice preselected. The handler added in
        /// the initializer writes the user's pick back into this view model.
        /// </summary>
        private async Task NavigateToListIncidences()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorIncidencesVM>(vm =>
                {
                    vm.SetSelectedItem(IncidenciaSelected);
                    vm.OnSelectedItem += (sender, incidenceSelected) =>
                    {
                        this.IncidenciaSelected = incidenceSelected;
                        if (IncidenciaSelected != null)
                        {
                            // Under version 9 rules, switching from one named incidence to a
                            // different one discards the comment and document. For example, going
                            // from incidence A to incidence B clears both, while a first pick when
                            // IncidenciaName was empty, or reselecting A, keeps them.
                            if (ValidatorsHelpers.IsRequiredFromVersion9() && !string.IsNullOrEmpty(IncidenciaName) && IncidenciaName != IncidenciaSelected.Nombre)
                            {
                                Comentario = null;
                                Documento = null;
                            }
                            IncidenciaName = IncidenciaSelected.Nombre;

                        }
                        else
                        {
                            // A null pick clears the name, which CheckChanges then sees as a
                            // change if a name was loaded.
                            IncidenciaName = null;
                        }
                    };
                }
            );
        }

        /// <summary>
        /// Same pattern as the incidence selector, but the task pick never clears the comment or
        /// document.
        /// </summary>
        private async Task NavigateToListTareas()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorTareasVM>(vm =>
                {
                    vm.SetSelectedItem(TareaSelected);
                    vm.OnSelectedItem += (sender, tareaSelected) =>
                    {
                        this.TareaSelected = tareaSelected;
                        if (TareaSelected != null)
                        {
                            TareaName = TareaSelected.Nombre;
                        }
                        else
                        {
                            TareaName = null;
                        }
                    };
                }
            );
        }

        /// <summary>
        /// The editor receives the current comment and whether it may be edited. Every text change
        /// is copied straight back into Comentario.
        /// </summary>
        private async Task NavigateToEditor()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<EditorPageVM>(vm =>
               {
                   vm.Text = Comentario;
                   vm.Editable = CanModifyComment;
                   vm.OnTextEditorChanged += (sender, text) =>
                   {
                       this.Comentario = text;
                   };
               }
            );
        }

        /// <summary>
        /// The selector receives the loaded document, the current one and the edit right. Its two
        /// callbacks write the chosen media, a Documento built from it, and a thumbnail back here.
        /// </summary>
        private async Task NavigateToPickPhoto()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorDocumentoPageVM>(vm =>
                {
                    vm.DocumentoOriginal = Marcaje.Documento;
                    vm.Documento = Documento;
                    vm.PuedeModificarDocumento = CanModifyDocument;
                    vm.OnDocumentoSelected += (sender, media) =>
                    {
                        this.ImagenMediaFile = media;
                        if (media != null)
                        {
                            // Picked files may carry a "_compressed" suffix. Removing it lets
                            // "foto_compressed.jpg" match an original document named "foto.jpg".
                            string nombreFoto = Path.GetFileName(media.Path);
                            if (nombreFoto.Contains("_compressed"))
                            {
                                nombreFoto = nombreFoto.Replace("_compressed", string.Empty);
                            }

                            // Reusing the loaded Documento keeps its CodigoInterno, so
                            // CheckChanges and ValidarMarcaje treat reselecting the original file
                            // as no document change.
                            if (Marcaje.Documento != null && Marcaje.Documento.NombreDocumento.Equals(nombreFoto))
                            {
                                this.Documento = Marcaje.Documento;
                            }
                            else
                            {
                                // Any other file becomes a new Documento with sentinel id -1 and a
                                // fixed JPEG content type. Its bytes are read here, before the
                                // compressed file is deleted below.
                                this.Documento = new Documento
                                {
                                    CodigoInterno = -1,
                                    NombreDocumento = nombreFoto,
                                    Datos = _imageHelper.ObtenerBytes(media),
                                    ContentType = "image/pjpeg"
                                };
                            }

                            // The compressed temporary file is deleted only after its bytes have
                            // been copied into Documento.
                            if (media != null && media.Path.Contains("_compressed"))
                            {
                                _imageHelper.Eliminar(media.Path);
                            }
                        }
                        else
                        {
                            // A null media result removes the document.
                            this.Documento = null;
                        }
                    };

                    vm.OnDocumentoThumbSelected += (sender, media) =>
                    {
                        this.ImagenMediaFileThumb = media;
                    };
                }
            );
        }

        /// <summary>
        /// The incidence row is shown whenever the catalogue is non-empty.
        /// </summary>
        private async Task ComprobarVisibilidadIncidencias()
        {
            IEnumerable<Core.Models.Incidencia> incidencias = await RecursosService.ObtenerIncidenciasAsync();
            IncidencesVisibility = incidencias.Count() > 0;
        }

        /// <summary>
        /// The task row needs both the ACCESO_TAREAS setting and a non-empty task catalogue.
        /// </summary>
        private async Task ComprobarVisibilidadTareas()
        {
            IEnumerable<Core.Models.Tarea> tareas = await RecursosService.ObtenerTareasAsync();
            bool mostrarTareas = ConfiguracionSettings.ACCESO_TAREAS;
            TareaVisibility = mostrarTareas && tareas.Count() > 0;
        }

        /// <summary>
        /// Checks the current incidence and task against the catalogues. When a selected item is
        /// missing from its catalogue and version 9 rules apply with a matching name, the row is
        /// kept but made read-only; when those rules don't apply, the name is blanked. When the
        /// item is found, the name is refreshed from the catalogue entry.
        /// </summary>
        private async Task ComprobarIncidenciasYTareasSeleccionadas()
        {
            if (IncidencesVisibility)
            {
                if (IncidenciaSelected != null && IncidenciaSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    IEnumerable<Core.Models.Incidencia> incidencias = await RecursosService.ObtenerIncidenciasAsync();
                    // An incidence is also treated as unavailable when the record is marked
                    // NoJustificable, even if the incidence is still in the catalogue.
                    if (!incidencias.Any(incidencia => incidencia.Id.Equals(IncidenciaSelected.Id)) || Marcaje.Justificable == (int)eEstadoJustificado.NoJustificable)
                    {
                        if (ValidatorsHelpers.IsRequiredFromVersion9() && !string.IsNullOrEmpty(IncidenciaName) && IncidenciaName == IncidenciaSelected.Nombre)
                        {
                            _puedeModificarIncidencia = false;
                        }
                        else
                        {
                            IncidenciaName = string.Empty;
                        }
                    }
                    else
                    {
                        // The Any check above guarantees a match here, so FirstOrDefault returns
                        // an item.
                        Core.Models.Incidencia incidenciaSeleccionada = incidencias.Where(inc => inc.Id.Equals(IncidenciaSelected.Id)).FirstOrDefault();
                        IncidenciaName = incidenciaSeleccionada.Nombre;
                    }
                }
            }
            else if (ValidatorsHelpers.IsRequiredFromVersion9() && !string.IsNullOrEmpty(IncidenciaName) && IncidenciaName == IncidenciaSelected.Nombre)
            {
                _puedeModificarIncidencia = false;
                IncidencesVisibility = true;
            }

            // Same rules for the task, except there is no NoJustificable condition.
            if (TareaVisibility)
            {
                if (TareaSelected != null && TareaSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    IEnumerable<Core.Models.Tarea> tareas = await RecursosService.ObtenerTareasAsync();
                    if (!tareas.Any(tarea => tarea.Id.Equals(TareaSelected.Id)))
                    {
                        if (ValidatorsHelpers.IsRequiredFromVersion9() && !string.IsNullOrEmpty(TareaName) && TareaName == TareaSelected.Nombre)
                        {
                            _puedeModificarTarea = false;
                        }
                        else
                        {
                            TareaName = string.Empty;
                        }
                    }
                    else
                    {
                        Core.Models.Tarea tareaSeleccionada = tareas.Where(tarea => tarea.Id.Equals(TareaSelected.Id)).FirstOrDefault();
                        TareaName = tareaSeleccionada.Nombre;
                    }
                }
            }
            else if (ValidatorsHelpers.IsRequiredFromVersion9() && !string.IsNullOrEmpty(TareaName) && TareaName == TareaSelected.Nombre)
            {
                // Forces the task row visible and locked, as for the incidence above.
                _puedeModificarTarea = false;
                TareaVisibility = true;
            }
        }

        /// <summary>
        /// Order matters. The visibility checks must run before
        /// ComprobarIncidenciasYTareasSeleccionadas, which reads and may override them, and
        /// InitializeTable comes last because it reads every flag and name.
        /// </summary>
        protected virtual async Task CargarOpciones()
        {
            await ComprobarVisibilidadIncidencias();
            await ComprobarVisibilidadTareas();
            await ComprobarIncidenciasYTareasSeleccionadas();
            InitializeTable();
        }

        /// <summary>
        /// Without the history permission the toggle does nothing. With it, the table is rebuilt so
        /// the strategy can show or hide the list.
        /// </summary>
        private void ShowListHistorico()
        {
            if (TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_VER_HISTORIAL)
            {
                _visibleListHistorico = !_visibleListHistorico;
                InitializeTable();
            }
        }

        /// <summary>
        /// From API 9 on, the comment is editable only when the row allows it and either
        /// Justificado equals 1 or, with no Justificado value, the state is one of the pending
        /// ones. Older APIs use the row flag alone.
        /// </summary>
        protected virtual bool CheckCanModifyComment()
        {
            Version apiVersion = new Version(Core.Helpers.VersionSettings.ApiAssemblyVersion);
            Version apiVersion9 = new Version(9, 0, 0);
            bool result = false;
            if (apiVersion >= apiVersion9)
            {
                result = _puedeModificarComentario && (Marcaje.Justificado == 1 || (!Marcaje.Justificado.HasValue && EstadoAnotacionETempoExtensions.Ids(EstadoAnotacionETempo.EstadosPendientes).Contains(Marcaje.Estado)));
            }
            else
            {
                result = _puedeModificarComentario;
            }
            return result;
        }

        /// <summary>
        /// Three API tiers give three rules. For 9 and above, the rule is Justificado Pendiente, or
        /// no Justificado with a pending state. For 3 up to 9, see the rule below. Below 3, the row
        /// flag alone decides.
        /// </summary>
        protected virtual bool CheckCanModifyDocument()
        {
            Version apiVersion = new Version(Core.Helpers.VersionSettings.ApiAssemblyVersion);
            Version apiVersion9 = new Version(9, 0, 0);

            bool result = false;
            if (apiVersion >= apiVersion9)
            {
                result = _puedeModificarDocumento && (Marcaje.Justificado == (int)eEstadoJustificado.Pendiente || (!Marcaje.Justificado.HasValue && EstadoAnotacionETempoExtensions.Ids(EstadoAnotacionETempo.EstadosPendientes).Contains(Marcaje.Estado)));
            }
            else
            {
                Version apiVersion3 = new Version(3, 0, 0);
                if (apiVersion >= apiVersion3)
                {

                    // For example, on API 5 a pending record is editable unless it is
                    // NoJustificable, and an approved record is editable when Justificado is
                    // missing or Pendiente.
                    result = _puedeModificarDocumento && ((EstadoAnotacionETempoExtensions.Ids(EstadoAnotacionETempo.EstadosPendientes).Contains(Marcaje.Estado) && Marcaje.Justificado != (int)eEstadoJustificado.NoJustificable) || (Marcaje.Estado == EstadoAnotacionETempo.Aprobado.Id && (Marcaje.Justificado.HasValue ? Marcaje.Justificado == (int)eEstadoJustificado.Pendiente : true)));
                }
                else
                {
                    result = _puedeModificarDocumento;
                }
            }
            return result;
        }

        /// <summary>
        /// Does nothing when the record has no coordinates. Otherwise it opens the map page centred
        /// on the record with one unlabelled pin.
        /// </summary>
        private async Task ShowMapAsync()
        {
            if (Marcaje.Coordenadas != null)
            {
                Position position = new Position(Marcaje.Coordenadas.Latitud, Marcaje.Coordenadas.Longitud);
                // The radius adds 200 metres to the reported precision. For example, a precision
                // of 15 gives a 215-metre radius around the point.
                var region = MapSpan.FromCenterAndRadius(
                    position,
                    Distance.FromMeters(Marcaje.Coordenadas.Precision + 200));

                var pin = new PinPosition(Marcaje.Coordenadas.Latitud, Marcaje.Coordenadas.Longitud, string.Empty);

                await Navigator.PushAsync<MapaPageVM>(vm =>
                   {
                       vm.Region = region;
                       vm.Pins = new List<PinPosition>() { pin };
                   }
                );
            }
        }

        /// <summary>
        /// Hook for subclasses to load the person's image. LoadMarcaje calls it only from API 3.0.0
        /// on, and here it completes immediately.
        /// </summary>
        protected virtual async Task GetImageAsync(int? personaId)
        {
            await Task.CompletedTask;
        }
    }

}
