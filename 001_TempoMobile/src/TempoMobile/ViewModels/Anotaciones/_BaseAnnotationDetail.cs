/*
 * Backs an annotation detail screen. InitAsync loads one annotation from the annotations service
 * by user, id, type and application, replaces its document bytes with a thumbnail, works out the
 * delete and modify permissions, snapshots the document and builds the option rows the view binds
 * to. From there the user can open a document selector, which reports the chosen file back through
 * callbacks. The user can also save, which sends an update only when the document differs from the
 * snapshot, or delete after confirming, which raises DeletedAnnotation and pops the page. Most
 * members read Detalle, so InitAsync must finish before they are used; Initialize does nothing
 * while Detalle is null. Initialize runs again on appearing, on resuming and when the history list
 * is toggled.
 */
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using Plugin.Media.Abstractions;
using FenveRix.Behaviors;
using FenveRix.Bootstrapping;
using FenveRix.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.ViewModels.Annotationes;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.Models;
using Xamarin.Forms;
using TempoMobile.ChangeTracking;
using TempoMobile.Views.Cells;

namespace TempoMobile.ViewModels.Anotaciones
{
    /// <summary>
    /// Subclasses can override ShowIntegrated, GetImageAsync, InitAsync, DeleteAsync and the two
    /// permission checks. Everything else, including saving and the document selector, is shared.
    /// </summary>
    public abstract class BaseAnnotationDetail : BaseViewModelWithValidation
    {
        #region Evento DeletedAnnotation

        /// <summary>
        /// Delegado para el manejo del evento DeletedAnnotation
        /// </summary>
        /// <param name="sender">Fuente del evento</param>
        /// <param name="e">Informacion adicional del evento</param>
        public delegate void DeletedAnnotationEventHandler(object sender, EstadoAnotacionETempo e);

        /// <summary>
        /// Evento que permite realizar acciones cuando la solicitud es borrada
        /// </summary>
        public event DeletedAnnotationEventHandler DeletedAnnotation;

        #endregion

        #region Servicios

        /// <summary>
        /// Instancia del servicio de anotaciones
        /// </summary>
        protected readonly IAnotacionesService _annotationsService;

        /// <summary>
        /// Instancia del servicio de documentos
        /// </summary>
        protected readonly IDocumentosService _documentosService;

        /// <summary>
        /// Instancia del helper de imagenes
        /// </summary>
        protected readonly IImageHelper _imageHelper;

        /// <summary>
        /// Instancia de la estrategia de opciones del detalle de la anotacion
        /// </summary>
        protected readonly IAnnotationDetailOptionsStrategy _annotationDetailOptionsStrategy;
        #endregion

        #region Atributos
        /// <summary>
        /// Aplicacion desde la cual se llama a la pagina
        /// </summary>
        protected eAplicacion Aplicacion { get; set; }

        /// <summary>
        /// Año mostrado
        /// </summary>
        protected int DisplayedYear { get; set; }

        /// <summary>
        /// Whether the history rows are shown. It starts false, ShowListHistorico flips it, and
        /// Initialize passes it to the options strategy.
        /// </summary>
        private bool _visibleListHistorico;

        /// <summary>
        /// Contiene todas las propiedades del ViewModel y sus valores originales 
        /// para determinar si se han realizado modificaciones en la pantalla
        /// </summary>
        private Dictionary<string, object> _originalData;
        /// <summary>
        /// Contiene todas las propiedades del ViewModel y sus valores originales 
        /// para determinar si se han realizado modificaciones en la pantalla
        /// </summary>
        public Dictionary<string, object> OriginalData => _originalData ?? (_originalData = new Dictionary<string, object>());

        /// <summary>
        /// The document currently chosen on screen. InitAsync starts it as the loaded document and
        /// the selector callback replaces or clears it. CheckChanges compares its CodigoInterno
        /// with the snapshot in OriginalData.
        /// </summary>
        private Documento _documento;
        /// <summary>
        /// The raw media files chosen in the selector. They are handed back to the selector when it
        /// is opened again.
        /// </summary>
        private MediaFile _mediaFile;
        private MediaFile _mediaFileThumb;
        private string _attachPhotoLabel;
        private string _saveLabel;
        private string _comment;

        /// <summary>
        /// Detalle de la solicitud
        /// </summary>
        public IAnotacionDetalle Detalle { get; set; }
        /// <summary>
        /// Documento seleccionado
        /// </summary>
        public Documento Documento
        {
            // Setting Documento raises no change notification, so the document row only shows a
            // new value when Initialize rebuilds Options.
            get => _documento;
            set => _documento = value;
        }
        /// <summary>
        /// Archivo de imagen seleccionado
        /// </summary>
        public MediaFile ImagenMediaFile
        {
            get => _mediaFile;
            set => _mediaFile = value;
        }

        /// <summary>
        /// Archivo de imagen seleccionado para el thumb
        /// </summary>
        public MediaFile ImagenMediaFileThumb
        {
            get => _mediaFileThumb;
            set => _mediaFileThumb = value;
        }
        /// <summary>
        /// Etiqueta del boton de adjuntar foto
        /// </summary>
        public string AttachPhotoLabel
        {
            get => _attachPhotoLabel;
            set => SetProperty(ref _attachPhotoLabel, value);
        }
        /// <summary>
        /// Etiqueta del boton de guardar
        /// </summary>
        public string SaveLabel
        {
            get => _saveLabel;
            set => SetProperty(ref _saveLabel, value);
        }

        private string _deleteLabel;

        private bool _canDeleteAnnotation;

        private bool _canModifyDocument;

        /// <summary>
        /// Etiqueta del boton de eliminar
        /// </summary>
        public string DeleteLabel
        {
            get => _deleteLabel;
            set => SetProperty(ref _deleteLabel, value);
        }
        /// <summary>
        /// Indicador de que se puede eliminar la anotacion
        /// </summary>
        public bool CanDeleteAnnotation
        {
            get => _canDeleteAnnotation;
            set => SetProperty(ref _canDeleteAnnotation, value);
        }

        /// <summary>
        /// Indicador de que se puede modificar el documento de la anotacion
        /// </summary>
        public bool CanModifyDocument
        {
            get => _canModifyDocument;
            set => SetProperty(ref _canModifyDocument, value);
        }
        /// <summary>
        /// Validate rejects a Comment longer than 200 characters. A null value counts as valid.
        /// </summary>
        public string Comment
        {
            get => _comment;
            set => this.SetProperty(ref this._comment, value);
        }

        private bool isValidation;

        /// <summary>
        /// InitAsync reads this once to compute ShowValidationOptions, so it must be set before
        /// InitAsync. Initialize also passes it, and its negation, to the options strategy.
        /// </summary>
        public bool IsValidation
        {
            get => isValidation;
            set => SetProperty(ref isValidation, value);
        }

        private bool showValidationOptions;

        public bool ShowValidationOptions
        {
            get => showValidationOptions;
            set => SetProperty(ref showValidationOptions, value);
        }

        private bool errorMessageVisible;

        public bool ErrorMessageVisible
        {
            get => errorMessageVisible;
            set => SetProperty(ref errorMessageVisible, value);
        }

        private ItemGroupsViewModel _options;

        /// <summary>
        /// Initialize replaces this with a new instance each time it runs, so the view rebinds to
        /// the whole grouped list.
        /// </summary>
        public ItemGroupsViewModel Options
        {
            get => _options;
            set => SetProperty(ref _options, value);
        }

        /// <summary>
        /// Sent as the last argument of GetAnotacion when the annotation is loaded. Subclasses
        /// override it to change that request.
        /// </summary>
        protected virtual bool ShowIntegrated { get => true; }
        #endregion

        #region Comandos
        private Command attachPhotoCommand;
        private Command deleteCommand;
        private Command saveCommand;
        private Command showToListHistoricoCommand;
        private Command navigateToEditorCommand;

        /// <summary>
        /// Each command is created on first access and then cached, so the view always binds to the
        /// same instance. The async lambdas are not awaited by Command itself.
        /// </summary>
        public Command DeleteCommand => deleteCommand ?? (deleteCommand = new Command(async () => await DeleteAsync()));
        public Command AttachPhotoCommand => attachPhotoCommand ?? (attachPhotoCommand = new Command(async () => await NavigateToPickPhoto()));
        public Command SaveCommand => saveCommand ?? (saveCommand = new Command(async () => await SaveAsync()));
        public Command ShowListHistoricoCommand =>  showToListHistoricoCommand ?? (showToListHistoricoCommand = new Command(ShowListHistorico));
        public Command NavigateToEditorCommand => navigateToEditorCommand ?? (navigateToEditorCommand = new Command(async () => await NavigateToEditorAsync()));
        #endregion

        /// <summary>
        /// The services are resolved from Bootstrapper.Container, so the container must be built
        /// before this view model is constructed. AttachPhotoLabel is set only later, by
        /// EstablecerTextosDeLaPantalla.
        /// </summary>
        public BaseAnnotationDetail() : base(false, false) {

            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();

            _documentosService = Bootstrapper.Container.Resolve<IDocumentosService>();

            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

            _annotationDetailOptionsStrategy = Bootstrapper.Container.Resolve<IAnnotationDetailOptionsStrategy>();

            Title = TMSettings.Textos.DETALLE;
            SaveLabel = TMSettings.Textos.GUARDAR;
            DeleteLabel = TMSettings.Textos.ELIMINAR;
        }

        #region Metodos
        /// <summary>
        /// Stores the application and year, then loads the annotation under a loading dialog. The
        /// outcomes are checked in order: a loaded annotation, an error message from the server, a
        /// web API exception, and no connectivity. Each of the first three returns early.
        /// </summary>
        public virtual async Task InitAsync(int id, eTipoAnotacion tipoAnotacion, eAplicacion aplicacion, int displayedYear)
        {
            Aplicacion = aplicacion;

            DisplayedYear = displayedYear;

            // The loading dialog is disposed when the using block ends, which also happens on
            // every early return.
            using (UserDialogs.Instance.Loading(TMSettings.Textos.CARGANDO_DATOS))
            {


                var result = await WebClientCaller.ExecuteAction(() =>
                     _annotationsService.GetAnotacion(
                        TMSettings.UsuarioSettings.ID,
                        id,
                        tipoAnotacion,
                        aplicacion,
                        ShowIntegrated)
                );

                // Only this branch sets Detalle. On any other outcome Detalle keeps its earlier
                // value, which is null on a first load, and Initialize will build no rows.
                if (result.Success && result.Result != null && result.Result.Annotation != null)
                {
                    Detalle = result.Result.Annotation;

                    // Computed from the loaded annotation before the thumbnail request, so it does
                    // not depend on that request succeeding.
                    CanDeleteAnnotation = CheckCanDeleteAnnotation();
                    if (Detalle.Documento != null)
                    {
                        // Documento.Datos is replaced by the thumbnail bytes. If the request
                        // fails, Datos keeps whatever the annotation request returned.
                        var resultImage = await WebClientCaller.ExecuteAction(() => _documentosService.GetDocumentoThumbnailAsync(TMSettings.UsuarioSettings.ID, Detalle.Documento.Identificador));

                        if (resultImage.Success)
                        {
                            Detalle.Documento.Datos = resultImage.Result;
                        }
                    }

                    if (Detalle != null && Detalle.Documento != null)
                    {
                        // Documento starts as the same instance as Detalle.Documento, so an
                        // untouched screen compares as unchanged in CheckChanges.
                        Documento = Detalle.Documento;
                    }

                    // Has to run after Detalle is assigned, because CheckCanModifyDocument reads
                    // its origin, type, state and Justificado.
                    CanModifyDocument = CheckCanModifyDocument();

                    // Taken after Documento is assigned, so the snapshot holds the loaded
                    // document, or null when there is none.
                    SetOriginalValues();

                    // Example: IsValidation true and Detalle.Estado one of the pending ids gives
                    // true. Either condition false gives false.
                    ShowValidationOptions = IsValidation && EstadoAnotacionETempo.EstadosPendientes.Ids().Contains(Detalle.Estado);

                    // Started on a thread-pool thread and not awaited, so the page shows without
                    // waiting for the image. Overrides of GetImageAsync run off the UI thread.
                    _ = Task.Run(async () =>
                    {
                        await GetImageAsync(Detalle.PersonaCI);
                    });

                    Initialize();

                    return;
                }

                // The call succeeded but the server sent back an error message instead of an
                // annotation.
                if (result.Success && result.Result != null && !string.IsNullOrEmpty(result.Result.ErrorMessage))
                {
                    ShowAlert(result.Result.ErrorMessage, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);

                    return;
                }

                // An unauthorized exception shows no alert from this branch and falls through to
                // the connectivity check.
                if (result.WebApiException != null && !result.WebApiException.IsUnauthorized)
                {
                    // The server's error message is preferred. The exception's own Message is used
                    // only when the server message is null or empty.
                    string message = string.IsNullOrEmpty(result.WebApiException.Error?.message) ? result.WebApiException.Message : result.WebApiException.Error?.message;

                    var config = new AlertConfig
                    {
                        Message = message ?? string.Empty,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };

                    ShowAlert(config);

                    return;
                }

                // The text tells a server that cannot be reached apart from no internet connection
                // at all.
                if (result.NoConnectivity)
                {
                    var config = new AlertConfig
                    {
                        Message = result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };


                    ShowAlert(config);
                }
            }
        }
        /// <summary>
        /// Clears Errors, then checks the comment length. Example: a 201-character comment adds
        /// COMENTARIO_MAX_LENGTH and IsValid becomes false. A 200-character or null comment leaves
        /// Errors empty and IsValid true.
        /// </summary>
        public override void Validate()
        {
            Errors.Clear();

            if (Comment != null && Comment.Length > 200)
            {
                Errors.Add(TMSettings.Textos.COMENTARIO_MAX_LENGTH);
            }

            IsValid = !Errors.Any();
        }

        /// <summary>
        /// Rereads every label from TMSettings.Textos. It runs on appearing and on resuming, so the
        /// labels follow the current texts.
        /// </summary>
        protected void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.DETALLE;
            SaveLabel = TMSettings.Textos.GUARDAR;
            DeleteLabel = TMSettings.Textos.ELIMINAR;
            AttachPhotoLabel = TMSettings.Textos.ADJUNTAR_IMAGEN;
        }

        

        /// <summary>
        /// A hook for loading the person's image. The default does nothing, and InitAsync calls it
        /// without awaiting it.
        /// </summary>
        protected virtual async Task GetImageAsync(int? personaId)
        {
            await Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing unless deletion is allowed and the user confirms. On success it raises
        /// DeletedAnnotation with the state the server returns, then pops the page. On failure it
        /// shows an alert for each case except an unauthorized exception.
        /// </summary>
        protected virtual async Task DeleteAsync()
        {
            if (!CanDeleteAnnotation)
            {
                return;
            }

            if (!await UserDialogs.Instance.ConfirmAsync(TMSettings.Textos.CONFIRMAR_ELIMINAR, TMSettings.Textos.ELIMINAR, TMSettings.Textos.SI, TMSettings.Textos.NO))
            {
                return;
            }

            using (UserDialogs.Instance.Loading(string.Empty))
            {

                // Detalle.TipoAnotacion is cast to eTipoAnotacion here, and the application is the
                // one stored by InitAsync.
                var result = await WebClientCaller.ExecuteAction(() =>
                    _annotationsService.DeleteAnotacion(
                        TMSettings.UsuarioSettings.ID,
                        Detalle.Id,
                        (eTipoAnotacion)Detalle.TipoAnotacion,
                        Aplicacion
                ));

                if (result.Success && result.Result != null)
                {
                    // The returned Estado id is mapped through EstadoAnotacionETempo.FromId.
                    // Subscribers get that state before the page is popped.
                    int id = result.Result.Estado;

                    DeletedAnnotation?.Invoke(this, EstadoAnotacionETempo.FromId(id));

                    await Navigator.PopAsync();

                    return;
                }

                if (result.WebApiException != null)
                {
                    // An unauthorized exception ends the method with no alert.
                    if (!result.WebApiException.IsUnauthorized)
                    {
                        string message = string.IsNullOrEmpty(result.WebApiException.Error?.message) ? result.WebApiException.Message : result.WebApiException.Error?.message;

                        var config = new AlertConfig
                        {
                            Message = message ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };

                        ShowAlert(config);

                        return;
                    }
                }
                else
                {
                    if (result.NoConnectivity)
                    {
                        var config = new AlertConfig
                        {
                            Message = result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };

                        ShowAlert(config);

                        return;
                    }

                    // Reached when there is no result, no exception and no connectivity problem.
                    // In that case the operation is reported as cancelled.
                    var config2 = new AlertConfig
                    {
                        Message = TMSettings.Textos.OPERACION_CANCELADA,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };

                    ShowAlert(config2);
                }
            }
        }

        /// <summary>
        /// Pushes the document selector with the loaded document, the current selection, the modify
        /// permission and the media files. Its callbacks write the user's choice back into this
        /// view model.
        /// </summary>
        private async Task NavigateToPickPhoto()
        {
            SkipNextBaseDataUpdateOnResume = true;
            await Navigator.PushAsync<SelectorDocumentoPageVM>(vm =>
            {
                vm.DocumentoOriginal = Detalle.Documento;

                vm.Documento = Documento;

                vm.PuedeModificarDocumento = CanModifyDocument;

                vm.ImagenMediaFile = ImagenMediaFile;

                vm.ImagenMediaFileThumb = ImagenMediaFileThumb;

                // A null media clears the selection. Otherwise the file name decides whether the
                // loaded document is reused or a new Documento is built from the file bytes.
                vm.OnDocumentoSelected += (object sender, MediaFile media) =>
                {
                    ImagenMediaFile = media;

                    if (media == null)
                    {
                        Documento = null;
                    }
                    else
                    {
                        // Example: a path ending in "foto_compressed.jpg" gives "foto.jpg". This
                        // lets a compressed copy match the loaded document's name.
                        string nombre = System.IO.Path.GetFileName(media.Path);

                        if (nombre.Contains("_compressed"))
                        {
                            nombre = nombre.Replace("_compressed", string.Empty);
                        }

                        // Reusing Detalle.Documento keeps its CodigoInterno, so choosing the same
                        // file again does not count as a change in CheckChanges.
                        if (Detalle.Documento != null && Detalle.Documento.NombreDocumento.Equals(nombre))
                        {
                            Documento = Detalle.Documento;
                        }
                        else
                        {
                            // A new document uses CodigoInterno -1. CheckChanges uses -1 for "no
                            // document" as well, so a new document only counts as a change when
                            // the snapshot has a document with another code, or has none at all.
                            Documento = new Documento()
                            {
                                CodigoInterno = -1,
                                NombreDocumento = nombre,
                                Datos = _imageHelper.ObtenerBytes(media),
                                ContentType = "image/pjpeg"
                            };
                        }

                        // The compressed file is deleted after ObtenerBytes has read its bytes.
                        // Only paths containing "_compressed" are deleted.
                        if (media != null && media.Path.Contains("_compressed"))
                        {
                            _imageHelper.Eliminar(media.Path);
                        }
                    }
                };


                // Only stores the thumbnail media, so it can be handed back the next time the
                // selector opens.
                vm.OnDocumentoThumbSelected += (object sender, MediaFile media) =>
                {
                    ImagenMediaFileThumb = media;
                };
            }, null, true);
        }

        /// <summary>
        /// Determina si es posible modificar el documento de la anotacion o no
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckCanModifyDocument()
        {

            // Requires an origin other than Millenium and the strategy's image-selection
            // permission for this type. Example: a pending annotation with Justificado null, 0 or
            // 1 gives true. An Aprobado annotation with Justificado 1 gives true. A pending one
            // with Justificado 2 gives false.
            if (Detalle.Origen != eAplicacion.Millenium && _annotationDetailOptionsStrategy.TienePermisoSeleccionarImagenDisponible((eTipoAnotacion)Detalle.TipoAnotacion))
            {
                if (EstadoAnotacionETempo.EstadosPendientes.Ids().Contains(Detalle.Estado) && (!Detalle.Justificado.HasValue || Detalle.Justificado == 1 || Detalle.Justificado == 0))
                {
                    return true;
                }

                if (EstadoAnotacionETempo.FromId(Detalle.Estado) == EstadoAnotacionETempo.Aprobado && Detalle.Justificado == 1)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Determina si es posible eliminar la anotacion o no
        /// </summary>
        /// <returns></returns>
        protected virtual bool CheckCanDeleteAnnotation()
        {
            // Annotations from Millenium, or with PermitirEliminar unset, cannot be deleted.
            // Otherwise the server's flag decides.
            if (Detalle.Origen != eAplicacion.Millenium && Detalle.PermitirEliminar.HasValue)
            {
                return Detalle.PermitirEliminar.Value;
            }

            return false;
        }
        #endregion

        #region Override
        /// <summary>
        /// Refreshes the texts and rebuilds the rows each time the page appears. Initialize returns
        /// early if InitAsync has not yet loaded Detalle.
        /// </summary>
        public async override Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            EstablecerTextosDeLaPantalla();

            Initialize();
        }
        /// <summary>
        /// On resume the same texts and rows are rebuilt, but the annotation is not loaded again
        /// from the server.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();

            Initialize();

            await Task.CompletedTask;
        }
        #endregion
        /// <summary>
        /// Builds the first group from the strategy's request rows plus the comment and document
        /// rows. The state group from the strategy is added only when the strategy returns one.
        /// </summary>
        protected void Initialize()
        {
            if (Detalle == null)
            {
                return;
            }

            var datosSolicitudGroup = _annotationDetailOptionsStrategy.OpcionesDatosSolicitud(Detalle);
            // The comment row and then the document row always come last in the first group, after
            // the strategy's own rows.
            datosSolicitudGroup.Add(ObtenerComentarioOption());
            datosSolicitudGroup.Add(ObtenerDocumentOption());

            // The strategy gets the history visibility, the toggle command, and whether this is a
            // plain view or a validation view.
            var estadoSolicitudGroup = _annotationDetailOptionsStrategy.OpcionesEstadoSolicitud(Detalle, _visibleListHistorico, ShowListHistoricoCommand, !IsValidation, IsValidation);

            var groups = new List<ItemGroupViewModel> { datosSolicitudGroup };

            if (estadoSolicitudGroup != null) {
                groups.Add(estadoSolicitudGroup);
            }

            Options = new ItemGroupsViewModel(TMSettings.Textos.DATOS_DE_LA_ANOTACION)
            {
                Groups = groups
            };
        }

        

     

        /// <summary>
        /// Identifiers given to the comment and document cell models.
        /// </summary>
        private static string ADJUNTAR_FOTO_IDENTIFICADOR = "AdjuntarFoto";
        private static string COMENTARIO_IDENTIFICADOR = "Comentario";

        /// <summary>
        /// For Millenium annotations the comment text is hidden and the row cannot be tapped. For
        /// other origins it opens the read-only editor only when the comment is not empty.
        /// </summary>
        private ItemViewModel<SMLinearTextCellModel> ObtenerComentarioOption()
        {
            var cellModel = new SMLinearTextCellModel(COMENTARIO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.COMENTARIO,
                SecondaryLabel = Detalle.Origen != eAplicacion.Millenium ? Detalle.Comentario : null,
                DisclosureVisibility = Detalle.Origen != eAplicacion.Millenium && !string.IsNullOrEmpty(Detalle.Comentario),
                ClickCommand = Detalle.Origen != eAplicacion.Millenium && !string.IsNullOrEmpty(Detalle.Comentario) ? NavigateToEditorCommand : null
            };

            return new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.COMENTARIO, cellModel, typeof(SMLinearTextCell));
        }

        /// <summary>
        /// When the document has bytes, the row shows the image or a clip icon and can always be
        /// tapped, since the selector itself receives the modify permission. With no bytes, it can
        /// be tapped only when CanModifyDocument is true.
        /// </summary>
        private ItemViewModel<SMLinearTextCellAndImageModel> ObtenerDocumentOption()
        {
            var cellModel = new SMLinearTextCellAndImageModel(ADJUNTAR_FOTO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.DOCUMENTO
            };

            if (Documento != null && Documento.Datos != null && Documento.Datos.Length > 0)
            {
                if (Documento.ContentType.Contains("image/"))
                {
                    // The factory creates a new MemoryStream over the same bytes each time the
                    // image source asks for a stream.
                    cellModel.ImageSource = ImageSource.FromStream(() => new System.IO.MemoryStream(Documento.Datos));
                }
                else
                {
                    cellModel.ImageSource = ImageSource.FromResource("clip");
                }
                cellModel.DisclosureVisibility = true;
                cellModel.ClickCommand = AttachPhotoCommand;

            }
            else
            {
                cellModel.ImageSource = null;
                cellModel.DisclosureVisibility = CanModifyDocument;
                cellModel.ClickCommand = CanModifyDocument ? AttachPhotoCommand : null;
            }

            return new ItemViewModel<SMLinearTextCellAndImageModel>(TMSettings.Textos.DOCUMENTO, cellModel, typeof(SMLinearTextCellAndImage));
        }
        /// <summary>
        /// Guarda los valores originales del formulario, lo cual se usara para determinar cuando el valor ha sido modificado
        /// </summary>
        protected void SetOriginalValues()
        {
            // The snapshot holds only the "Documento" key. CheckChanges reads it with the
            // dictionary indexer, so SetOriginalValues must have run before SaveAsync.
            OriginalData.Clear();
            OriginalData.Add("Documento", Documento);
        }
        /// <summary>
        /// Sends an update only when CheckChanges reports a change, and otherwise does nothing. On
        /// success it pops the page. On failure it shows an alert and the page stays open.
        /// </summary>
        private async Task SaveAsync()
        {
            if (CheckChanges() == eChangeStatus.Changed)
            {
                using (ShowLoading(TMSettings.Textos.GUARDANDO))
                {
                    var request = ObtenerObjetoPeticionUpdateAnotacion();

                    var result = await WebClientCaller.ExecuteAction(() =>
                        _annotationsService.PutAnotacion(
                            TMSettings.UsuarioSettings.ID,
                            request
                    ));

                    if (result.Success && result.Result != null && result.Result.Annotation != null)
                    {
                        await Navigator.PopAsync();
                    }
                    else if (result.WebApiException != null && !result.WebApiException.IsUnauthorized)
                    {
                        string message = string.IsNullOrEmpty(result.WebApiException.Error?.message) ? result.WebApiException.Message : result.WebApiException.Error?.message;

                        var config = new AlertConfig
                        {
                            Message = message ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };

                        ShowAlert(config);
                    }
                    else if (result.NoConnectivity)
                    {
                        var config = new AlertConfig
                        {
                            Message = result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };

                        ShowAlert(config);
                    }

                    // IsBusy is reset inside the using block, after whichever result branch ran.
                    IsBusy = false;
                }
            }
        }
        /// <summary>
        /// Compares document codes, using -1 when there is no document. Example: snapshot code 12
        /// and current null gives 12 against -1, so Changed. Snapshot null and a new document gives
        /// Changed. Snapshot 12 and the same document gives Unchanged.
        /// </summary>
        private eChangeStatus CheckChanges()
        {
            eChangeStatus changeStatus = eChangeStatus.Unchanged; ;

            // Si tengo un documento original y el cod interno es diferente, o si no tengo ningún documento y tengo un documento seleccionado
            var docCodOriginales = OriginalData["Documento"] != null ? ((Documento)OriginalData["Documento"]).CodigoInterno : -1;
            var docCod = Documento != null ? Documento.CodigoInterno : -1;

            if ((OriginalData["Documento"] != null && docCodOriginales != docCod)
                || (OriginalData["Documento"] == null && Documento != null))
            {
                changeStatus = eChangeStatus.Changed;
            }

            return changeStatus;
        }

        /// <summary>
        /// The request carries only the id, the type and the current document, which is null when
        /// the user removed the document.
        /// </summary>
        private AnotacionUpdateRequestContent ObtenerObjetoPeticionUpdateAnotacion()
        {
            var content = new AnotacionUpdateRequestContent();

            content.AnotacionId = Detalle.Id;

            content.TipoAnotacion = Detalle.TipoAnotacion;

            content.Documento = Documento;

            return content;
        }

        /// <summary>
        /// Only users with CONSULTA_VALIDACIONES_VER_HISTORIAL can toggle the history. Each toggle
        /// rebuilds every row so the strategy can show or hide it.
        /// </summary>
        private void ShowListHistorico()
        {
            if (TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_VER_HISTORIAL)
            {
                _visibleListHistorico = !_visibleListHistorico;
                Initialize();
            }
        }
        
        /// <summary>
        /// Opens the editor read-only with the loaded comment. Edits to Comment on this screen are
        /// not passed to it.
        /// </summary>
        private async Task NavigateToEditorAsync()
        {
            SkipNextBaseDataUpdateOnResume = true;
            await Navigator.PushAsync<EditorPageVM>(vm =>
            {
                vm.Editable = false;
                vm.Text = Detalle.Comentario;
            }, null, true);
        }
    }
}
