/*
 * Drives a form for requesting an incidence annotation, either for whole days or for a span of
 * hours, and posts it to the annotations service. The form's date, time and mode values live in
 * cell models inside Options: Initialize builds those cells from the view-model properties, and
 * SetDatosFromTabla copies the cell values back before validating, building the request or
 * rebuilding. Incidence, comment and photo are chosen on pushed child pages whose events write
 * straight into the properties, and the cells pick them up on the next rebuild when the page
 * appears again. Sending runs CheckValidRequest, then RealizarSolicitud. On success it either pops
 * the page and raises OnAnnotationRequested, or clears the form and rebuilds it.
 */
namespace TempoMobile.ViewModels.Anotaciones
{
    using Acr.UserDialogs;
    using Autofac;
    using global::Xamarin.Forms;
    using Plugin.Media.Abstractions;
    using FenveRix.Behaviors;
    using FenveRix.Helpers;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using TempoMobile.Core;
    using TempoMobile.Core.CrashReporting;
    using TempoMobile.Core.Models;
    using TempoMobile.Core.Services.Interfaces;
    using TempoMobile.Core.WebApiHelpers;
    using TempoMobile.Models;
    using TempoMobile.ViewModels.Base;
    using TempoMobile.Views.Cells;
    using TempoMobile.WebClient.PCL.Enumerations;
    using TempoMobile.WebClient.PCL.Models;
    using Incidencia = TempoMobile.Core.Models.Incidencia;
    using IncidenciaDiaria = TempoMobile.Core.Models.IncidenciaDiaria;
    using IncidenciaPorHoras = TempoMobile.Core.Models.IncidenciaPorHoras;

    /// <summary>
    /// Keeps the current form state in both its properties and the cell models, so any code that
    /// reads a value should call SetDatosFromTabla first or it may see a stale property.
    /// </summary>
    public class RequestAnnotationPageVM : BaseViewModelWithValidation
    {
        /// <summary>
        /// Receives only the results whose SolicitudRealizada is true. It is raised only when the
        /// AGENDA permission is set, after the page has been popped.
        /// </summary>
        public delegate void AnnotationRequestedEventHandler(object sender, IEnumerable<ResultadoSolicitudAnotacion> e);
        public event AnnotationRequestedEventHandler OnAnnotationRequested;

        private const int ID_CAMPO_NO_SELECCIONADO = -1;

        /// <summary>
        /// These strings are the Identificador of each cell, and SetDatosFromTabla and the
        /// start-date handler find cells by them. The mode and date/time ones are also the names
        /// passed to SetProperty in their setters, where the other properties pass nameof.
        /// </summary>
        public const string DIA_COMPLETO = "DiaCompleto";
        public const string INCIDENCIA_IDENTIFICADOR = "Incidencia";
        public const string COMENTARIO_IDENTIFICADOR = "Comentario";
        public const string ADJUNTAR_FOTO_IDENTIFICADOR = "AdjuntarFoto";
        public const string HORA_INICIO_IDENTIFICADOR = "HoraInicio";
        public const string HORA_FIN_IDENTIFICADOR = "HoraFin";
        public const string FECHA_INICIO_IDENTIFICADOR = "FechaInicio";
        public const string FECHA_FIN_IDENTIFICADOR = "FechaFin";

        /// <summary>
        /// Both services are resolved from the container in the constructor rather than injected.
        /// </summary>
        private readonly IImageHelper _imageHelper;
        private readonly IAnotacionesService _annotationsService;

        private ItemGroupsViewModel _options;
        private string _comment;
        private Incidencia _incidenceSelected;
        private string _incidenceName;
        private string _attachPhotoLabel;
        /// <summary>
        /// The full image is the one whose bytes are sent; the thumbnail is only handed to and from
        /// the photo picker and used for the preview.
        /// </summary>
        private MediaFile _mediaFile;
        private MediaFile _mediaFileThumb;
        private bool _incidencesVisibility = false;

        /// <summary>
        /// The constructor overwrites this default with the full-day permission.
        /// </summary>
        bool _diaCompleto = true;
        public bool DiaCompleto
        {
            get
            {
                return _diaCompleto;
            }
            set
            {
                SetProperty(ref _diaCompleto, value, DIA_COMPLETO, true);
            }
        }
        private DateTime? _fechaInicio;
        public DateTime? FechaInicio
        {
            get
            {
                return _fechaInicio;
            }
            set
            {
                SetProperty(ref _fechaInicio, value, FECHA_INICIO_IDENTIFICADOR, true);
            }
        }
        private DateTime? _fechaFin;
        public DateTime? FechaFin
        {
            get
            {
                return _fechaFin;
            }
            set
            {
                SetProperty(ref _fechaFin, value, FECHA_FIN_IDENTIFICADOR, true);
            }
        }
        private TimeSpan? _horaInicio;
        public TimeSpan? HoraInicio
        {
            get
            {
                return _horaInicio;
            }
            set
            {
                SetProperty(ref _horaInicio, value, HORA_INICIO_IDENTIFICADOR, true);
            }
        }
        private TimeSpan? _horaFin;
        public TimeSpan? HoraFin
        {
            get
            {
                return _horaFin;
            }
            set
            {
                SetProperty(ref _horaFin, value, HORA_FIN_IDENTIFICADOR, true);
            }
        }
        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, nameof(Comment), true); }
        }
        public Incidencia IncidenceSelected
        {
            get { return _incidenceSelected; }
            set { SetProperty(ref _incidenceSelected, value, nameof(IncidenceSelected), true); }
        }
        public string IncidenceName
        {
            get { return _incidenceName; }
            set { SetProperty(ref _incidenceName, value, nameof(IncidenceName), true); }
        }
        public bool IncidencesVisibility
        {
            get { return _incidencesVisibility; }
            set { SetProperty(ref _incidencesVisibility, value, nameof(IncidencesVisibility), true); }
        }
        public string AttachPhotoLabel
        {
            get { return _attachPhotoLabel; }
            set { SetProperty(ref _attachPhotoLabel, value, nameof(AttachPhotoLabel), true); }
        }
        /// <summary>
        /// Set without change notification, so the image cell only reflects a new file when
        /// Initialize rebuilds the cells.
        /// </summary>
        public MediaFile ImagenMediaFile
        {
            get { return _mediaFile; }
            set { _mediaFile = value; }
        }
        public MediaFile ImagenMediaFileThumb
        {
            get { return _mediaFileThumb; }
            set { _mediaFileThumb = value; }
        }

        public ICommand NavigateToListIncidencesCommand { get; private set; }
        public ICommand NavigateToEditorCommand { get; private set; }
        public ICommand AttachPhotoCommand { get; private set; }
        public ICommand SendRequestCommand { get; private set; }

        public ItemGroupsViewModel Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value, nameof(Options), true); }
        }
        /// <summary>
        /// Picks the hourly or the daily permission from the current mode, so its value changes
        /// when DiaCompleto is toggled.
        /// </summary>
        public bool PermisoSeleccionarImagenDisponible
        {
            get
            {
                if (!DiaCompleto)
                {
                    return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_ADJUNTAR_DOCUMENTO;
                }

                return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_ADJUNTAR_DOCUMENTO;
            }
        }
        /// <summary>
        /// Read by Validate after SetDatosFromTabla has refreshed DiaCompleto, so it uses the mode
        /// shown on screen.
        /// </summary>
        public bool PermisoObligarFechaFin
        {
            get
            {
                if (!DiaCompleto)
                {
                    return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS_OBLIGAR_FECHA_FIN;
                }

                return TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_OBLIGAR_FECHA_FIN;
            }
        }

        /// <summary>
        /// Starting DiaCompleto from the full-day permission means a user without that permission
        /// opens the form in by-hours mode.
        /// </summary>
        public RequestAnnotationPageVM() : base(false, false)
        {
            Title = TMSettings.Textos.ANOTACION;
            DiaCompleto = TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA;

            _annotationsService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAnotacionesService>();
            _imageHelper = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IImageHelper>();

            // Each command wraps its async handler in an async lambda, so the caller does not
            // await the navigation or the request.
            NavigateToListIncidencesCommand = new Command(async () => await NavigateToListIncidences());
            NavigateToEditorCommand = new Command(async () => await NavigateToEditor());
            AttachPhotoCommand = new Command(async () => await NavigateToPickPhoto());
            SendRequestCommand = new Command(async () => await SendRequestAsync());
        }

        #region Public Methods

        /// <summary>
        /// Pulls the cell values first, then collects every failing rule into Errors in a fixed
        /// order; CheckValidRequest shows only the first one. For example, start on the 10th and
        /// end on the 9th adds RANGO_FECHAS_INCORRECTO, while equal dates pass.
        /// </summary>
        public override void Validate()
        {
            Errors.Clear();

            // A null comment passes, and Length counts UTF-16 chars, so 200 is the largest
            // accepted length.
            if (Comment != null && Comment.Length > 200)
            {
                Errors.Add(TMSettings.Textos.COMENTARIO_MAX_LENGTH);
            }

            // This can also change DiaCompleto to match the switch, which decides the end-date
            // rule and the hour checks below.
            SetDatosFromTabla();

            if (!FechaInicio.HasValue)
            {
                Errors.Add(TMSettings.Textos.FECHA_INCORRECTA);
            }

            if (PermisoObligarFechaFin)
            {
                if (!FechaFin.HasValue)
                {
                    Errors.Add(TMSettings.Textos.FECHA_FIN_OBLIGADA);
                }
            }

            // The end date is optional unless the permission requires it; it is compared only when
            // both dates are set.
            if (FechaInicio.HasValue && FechaFin.HasValue)
            {
                if (FechaFin.Value < FechaInicio.Value)
                {
                    Errors.Add(TMSettings.Textos.RANGO_FECHAS_INCORRECTO);
                }
            }

            // In full-day mode the hours are not checked at all, and they are sent as 0.
            if (!DiaCompleto)
            {
                if (!HoraInicio.HasValue || !HoraFin.HasValue)
                {
                    Errors.Add(TMSettings.Textos.HORA_INCORRECTA);
                }

                if (HoraInicio.HasValue && HoraFin.HasValue)
                {
                    // Only a start later than the end fails. For example, 09:00 to 08:30 fails,
                    // while 09:00 to 09:00 passes.
                    if (HoraInicio > HoraFin)
                    {
                        Errors.Add(TMSettings.Textos.RANGO_HORAS_INCORRECTO);
                    }
                }
            }

            // An incidence is required even when IncidencesVisibility is false and the incidence
            // cell is not shown.
            if (IncidenceSelected == null)
            {
                Errors.Add(TMSettings.Textos.INCIDENCIA_SIN_ESPECIFICAR);
            }

            IsValid = !Errors.Any();
        }

        /// <summary>
        /// CargarOpciones runs without reset, so edits still held in the cells are read back before
        /// the cells are rebuilt on return from a child page.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            EstablecerTextosDeLaPantalla();
            await CargarOpciones();
        }

        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();
            await CargarOpciones();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Options is cleared first so that a later SetDatosFromTabla has no old cells to copy back
        /// over the cleared properties. Passing false keeps both dates, which the mode switch uses.
        /// </summary>
        private void ResetearTabla(bool resetearFechas = true)
        {
            Options = null;
            DiaCompleto = TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA;
            if (resetearFechas)
            {
                FechaInicio = null;
                FechaFin = null;
            }
            HoraInicio = null;
            HoraFin = null;
            IncidenceSelected = null;
            IncidenceName = null;
            Comment = null;
            ImagenMediaFile = null;
            ImagenMediaFileThumb = null;
        }

        private async Task SendRequestAsync()
        {
            if (CheckValidRequest())
            {
                await RealizarSolicitud();
            }
        }

        /// <summary>
        /// The IsBusy check drops taps that arrive while a request is still in flight, so a double
        /// tap cannot post twice.
        /// </summary>
        private bool CheckValidRequest()
        {
            if (IsBusy)
            {
                return false;
            }

            Validate();

            if (!IsValid)
            {
                ShowAlert(Errors.First(), TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Manages the busy flag and the loading dialog around the post, then handles each kind of
        /// outcome. Building the request sits inside the try, so an exception there is reported
        /// like a failed call and shows the server-unreachable alert.
        /// </summary>
        private async Task RealizarSolicitud()
        {
            IsBusy = true;

            WebClientResult<AnnotationRequestResponse> response = null;
            var dlg = ShowLoading(TMSettings.Textos.REALIZANDO_SOLICITUD);

            try
            {
                var request = ObtenerObjetoPeticion();
                response = await WebClientCaller.ExecuteAction(() => _annotationsService.PostAnotacion(TMSettings.UsuarioSettings.ID, request));
            }
            catch (Exception e)
            {
                CrashReport.Instance.Send(e);
                IsBusy = false;
                CloseDialog(dlg);
                ShowAlert(TMSettings.Textos.SIN_CONEXION_SERVIDOR, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                return;
            }

            // Per-annotation messages and successes are handled separately. If some annotations
            // carry a Mensaje and others succeeded, the first message is shown and the success
            // path still runs.
            if (response.Success && response.Result != null && response.Result.Annotations != null)
            {
                if (response.Result.Annotations.Any(anot => !string.IsNullOrEmpty(anot.Mensaje)))
                {
                    var messageError = response.Result.Annotations.FirstOrDefault(anot => !string.IsNullOrEmpty(anot.Mensaje)).Mensaje;
                    CloseDialog(dlg);
                    ShowAlert(messageError, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                }
                if (response.Result.Annotations.Any(anot => anot.SolicitudRealizada))
                {
                    // With planning permission the page is popped before the event is raised;
                    // otherwise the form stays and is cleared for a new request.
                    if (TMSettings.PermisosSettings.AGENDA)
                    {
                        //si tiene permisos planificación, lanzamos evento para que se actualice la planificación.
                        await Navigator.PopAsync(1, null);

                        List<ResultadoSolicitudAnotacion> annotations = response.Result.Annotations.Where(anot => anot.SolicitudRealizada).ToList();
                        OnAnnotationRequested?.Invoke(this, annotations);
                    }
                    else
                    {
                        //si no, reseteamos la tabla
                        ResetearTabla();
                        // reset is true because ResetearTabla already nulled Options and the cells
                        // must be built from the cleared properties.
                        await CargarOpciones(true);
                    }
                }
            }
            else if (response.WebApiException != null)
            {
                CloseDialog(dlg);

                // Unauthorized errors close the dialog without any alert here. Other errors prefer
                // the server's message field and fall back to the exception message.
                if (!response.WebApiException.IsUnauthorized)
                {
                    var errorMessage = string.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;
                    ShowAlert(errorMessage ?? string.Empty, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                }
            }
            else if (response.NoConnectivity)
            {
                CloseDialog(dlg);
                var alertConfig = new AlertConfig
                {
                    Message = response.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR
                };

                ShowAlert(alertConfig);
            }
            else
            {
                CloseDialog(dlg);
                ShowAlert(TMSettings.Textos.SIN_CONEXION_SERVIDOR, TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
            }

            // IsBusy is cleared on every path that reaches this point; the catch block clears it
            // itself before returning.
            IsBusy = false;

            //Cerramos el diálogo al final para que de tiempo a lanzar otro posterior de error
            CloseDialog(dlg);
        }

        /// <summary>
        /// Skips a dialog that is null or no longer showing. That lets the error branches close the
        /// dialog early and the final call run again afterwards.
        /// </summary>
        private void CloseDialog(IProgressDialog dialog)
        {
            if (dialog != null && dialog.IsShowing)
            {
                dialog.Hide();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Builds the post body from the refreshed properties. It relies on Validate having ensured
        /// FechaInicio and IncidenceSelected are set. Times become minutes since midnight and
        /// seconds are dropped; for example, 09:30 gives 9*60+30 = 570. A missing time, as in
        /// full-day mode, is sent as 0.
        /// </summary>
        private AnotacionRequestContent ObtenerObjetoPeticion()
        {
            SetDatosFromTabla();

            AnotacionRequestContent content = new AnotacionRequestContent
            {
                Ids = new List<int> { TMSettings.UsuarioSettings.ID },
                OrigenAnotacion = eAplicacion.TempoMobile,
                TipoAnotacion = DiaCompleto ? (int)eTipoAnotacion.Incidencia : (int)eTipoAnotacion.IncidenciaPorHoras,
                FechaInicio = FechaInicio.Value,
                FechaFin = FechaFin,
                HoraInicio = HoraInicio.HasValue ? HoraInicio.Value.Hours * 60 + HoraInicio.Value.Minutes : 0,
                HoraFin = HoraFin.HasValue ? HoraFin.Value.Hours * 60 + HoraFin.Value.Minutes : 0,
                ConceptoId = IncidenceSelected.Id,
                Comentario = Comment
            };


            Documento documento = null;
            if (ImagenMediaFile != null)
            {
                // The file name loses every "_compressed" piece; for example,
                // "IMG_1_compressed.jpg" is sent as "IMG_1.jpg". The bytes come from the full
                // image, not the thumbnail.
                var titulo = Path.GetFileName(ImagenMediaFile.Path);
                if (titulo.Contains("_compressed"))
                {
                    titulo = titulo.Replace("_compressed", string.Empty);
                }

                documento = new Documento
                {
                    CodigoInterno = -1,
                    NombreDocumento = titulo,
                    Datos = _imageHelper.ObtenerBytes(ImagenMediaFile),
                    ContentType = "image/pjpeg"
                };
            }
            content.Documento = documento;

            return content;
        }

        /// <summary>
        /// The order matters. Visibility is computed first because
        /// ComprobarIncidenciasSeleccionadas only acts when incidences are visible, and Initialize
        /// reads both IncidencesVisibility and IncidenceName when building the cells.
        /// </summary>
        private async Task CargarOpciones(bool reset = false)
        {
            await ComprobarVisibilidadIncidencias();
            await ComprobarIncidenciasSeleccionadas();
            Initialize(reset);
        }

        /// <summary>
        /// Rebuilds Options from scratch as one group. The switch and both date cells come first,
        /// then the hour cells in by-hours mode, the incidence cell if incidences exist, the
        /// comment cell and, with permission, the document cell. Without reset, the current cell
        /// values are read back first so a rebuild keeps the user's edits.
        /// </summary>
        private void Initialize(bool reset = false)
        {
            if (!reset)
            {
                SetDatosFromTabla();
            }

            // Switching mode keeps the dates and clears everything else, including the chosen
            // incidence, because the daily and hourly incidence lists differ. The reload then
            // rebuilds the cells for the new mode.
            var switchCell = new ItemViewModel<SMSwitchCellModel>(TMSettings.Textos.INCIDENCIA, new SMSwitchCellModel(DIA_COMPLETO)
            {
                Text = TMSettings.Textos.DIA_COMPLETO,
                IsToggled = DiaCompleto,
                IsToggledChangedCommand = new Command<bool>(async (diaCompleto) =>
                {
                    ResetearTabla(false);
                    DiaCompleto = diaCompleto;
                    await CargarOpciones(true);
                })
            }, typeof(SMLinearTextAndSwitchCell));

            // The switch can only be changed when both full-day and by-hours requests are
            // permitted; otherwise the user stays in the mode chosen from the permissions.
            if (!TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || !TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
            {
                (switchCell.Item as SMSwitchCellModel).IsEnabled = false;
            }
            else
            {
                (switchCell.Item as SMSwitchCellModel).IsEnabled = true;
            }

            // Changing the start date moves an already set end date to the same day, whichever way
            // the start moved. For example, an end on the 10th becomes the 2nd when the start is
            // set to the 2nd. An empty end date is left empty.
            var desdeFechaCell = new ItemViewModel<SMNullableDatePickerCellModel>(TMSettings.Textos.FECHA, new SMNullableDatePickerCellModel(FECHA_INICIO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.FECHA_INICIO,
                Date = FechaInicio,
                ValueChangedCommand = new Command<DateTime?>((date) =>
                {
                    FechaInicio = date;

                    if (Options != null && Options.Groups != null && Options.Groups.Any())
                    {
                        var hastaFechaCell = Options.Groups.ElementAt(0).FirstOrDefault(item => item.Item.Identificador == FECHA_FIN_IDENTIFICADOR);
                        if ((hastaFechaCell.Item as SMNullableDatePickerCellModel).Date.HasValue)
                        {
                            FechaFin = date;
                            (hastaFechaCell.Item as SMNullableDatePickerCellModel).Date = date;
                        }
                    }
                })
            }, typeof(SMNullableDatePickerWithButtonClearCell));
            // Only the end date has a clear button, which matches its being optional unless
            // PermisoObligarFechaFin applies.
            var hastaFechaCell = new ItemViewModel<SMNullableDatePickerCellModel>(TMSettings.Textos.FECHA, new SMNullableDatePickerCellModel(FECHA_FIN_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.FECHA_FIN,
                Date = FechaFin,
                HasButtonClear = true,
                ValueChangedCommand = new Command<DateTime?>((date) =>
                {
                    FechaFin = date;
                })
            }, typeof(SMNullableDatePickerWithButtonClearCell));

            // The label shows IncidenceName as it was at build time; a choice made on the selector
            // page appears after the next rebuild.
            var incidenciaCell = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.INCIDENCIA, new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.INCIDENCIA,
                SecondaryLabel = IncidenceName,
                DisclosureVisibility = true,
                ClickCommand = NavigateToListIncidencesCommand
            }, typeof(SMLinearTextCell));
            var comentarioCell = new ItemViewModel<SMLinearTextCellModel>(TMSettings.Textos.COMENTARIO, new SMLinearTextCellModel(COMENTARIO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.COMENTARIO,
                SecondaryLabel = Comment,
                DisclosureVisibility = true,
                ClickCommand = NavigateToEditorCommand
            }, typeof(SMLinearTextCell));

            SMLinearTextCellAndImageModel smLinearTextCellAndImageModel = new SMLinearTextCellAndImageModel(ADJUNTAR_FOTO_IDENTIFICADOR)
            {
                MainLabel = TMSettings.Textos.DOCUMENTO,
                DisclosureVisibility = true,
                ClickCommand = AttachPhotoCommand
            };

            // A preview is set only when a photo or thumbnail is attached; otherwise the cell
            // shows just its label.
            if (ImagenMediaFileThumb != null || ImagenMediaFile != null)
            {
                smLinearTextCellAndImageModel.ImageSource =
                    ImageSource.FromStream(() => ImagenMediaFileThumb?.GetStream()) ??
                    ImageSource.FromStream(() => ImagenMediaFile?.GetStream());
            }

            var documentoCell = new ItemViewModel<SMLinearTextCellAndImageModel>(TMSettings.Textos.DOCUMENTO, smLinearTextCellAndImageModel, typeof(SMLinearTextCellAndImage));

            var items = new List<IItemViewModel>()
            {
                switchCell,
                desdeFechaCell,
                hastaFechaCell
            };
            // The hour cells have no change command, so their values reach HoraInicio and HoraFin
            // only when SetDatosFromTabla reads their Time.
            if (!DiaCompleto)
            {
                var desdeHoraCell = new ItemViewModel<SMNullableTimePickerCellModel>(TMSettings.Textos.HORA, new SMNullableTimePickerCellModel(HORA_INICIO_IDENTIFICADOR)
                {
                    Text = TMSettings.Textos.HORA_INICIO,
                    Time = HoraInicio,
                    TimePickerEnable = true,
                    Mode = FenveRix.Controls.TimePickerMode.Time24
                }, typeof(SMNullableTimePickerCell));
                var hastaHoraCell = new ItemViewModel<SMNullableTimePickerCellModel>(TMSettings.Textos.HORA, new SMNullableTimePickerCellModel(HORA_FIN_IDENTIFICADOR)
                {
                    Text = TMSettings.Textos.HORA_FIN,
                    Time = HoraFin,
                    TimePickerEnable = true,
                    Mode = FenveRix.Controls.TimePickerMode.Time24
                }, typeof(SMNullableTimePickerCell));

                items.Add(desdeHoraCell);
                items.Add(hastaHoraCell);

            }
            if (IncidencesVisibility)
            {
                items.Add(incidenciaCell);
            }
            items.Add(comentarioCell);

            if (PermisoSeleccionarImagenDisponible)
            {
                items.Add(documentoCell);
            }

            var groups = new List<ItemGroupViewModel>()
            {
                new ItemGroupViewModel(TMSettings.Textos.DATOS_DE_LA_ANOTACION, items)
            };

            Options = new ItemGroupsViewModel(TMSettings.Textos.DATOS_DE_LA_ANOTACION)
            {
                Groups = groups
            };
        }

        /// <summary>
        /// The casts on the switch and the two date cells assume Initialize added them to group 0,
        /// which it does in every mode. The hour cells exist only in by-hours mode, so in full-day
        /// mode the null-conditional reads set both hours to null.
        /// </summary>
        private void SetDatosFromTabla()
        {
            if (Options != null && Options.Groups != null && Options.Groups.Any())
            {
                var incidenciaGroup = Options.Groups.ElementAt(0);
                var diaCompletoCell = incidenciaGroup.FirstOrDefault(item => item.Item.Identificador == DIA_COMPLETO);
                var fechaInicioCell = incidenciaGroup.FirstOrDefault(item => item.Item.Identificador == FECHA_INICIO_IDENTIFICADOR);
                var fechaFinCell = incidenciaGroup.FirstOrDefault(item => item.Item.Identificador == FECHA_FIN_IDENTIFICADOR);
                var horaInicioCell = incidenciaGroup.FirstOrDefault(item => item.Item.Identificador == HORA_INICIO_IDENTIFICADOR);
                var horaFinCell = incidenciaGroup.FirstOrDefault(item => item.Item.Identificador == HORA_FIN_IDENTIFICADOR);


                DiaCompleto = (bool)(diaCompletoCell.Item as SMSwitchCellModel).IsToggled;
                FechaInicio = (fechaInicioCell.Item as SMNullableDatePickerCellModel).Date;
                FechaFin = (fechaFinCell.Item as SMNullableDatePickerCellModel).Date;
                HoraInicio = (horaInicioCell?.Item as SMNullableTimePickerCellModel)?.Time;
                HoraFin = (horaFinCell?.Item as SMNullableTimePickerCellModel)?.Time;
               
            }
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.SOLICITUD;
            AttachPhotoLabel = TMSettings.Textos.ADJUNTAR_IMAGEN;
        }

        /// <summary>
        /// The `as` cast hands the selector null when the current selection is of the other mode's
        /// type. The selection callback keeps IncidenceName in step with IncidenceSelected, or
        /// clears it when nothing is chosen.
        /// </summary>
        private async Task NavigateToListIncidences()
        {
            // Set before each child page push in this class, ahead of awaiting the navigation.
            SkipNextBaseDataUpdateOnResume = true;

            if (DiaCompleto)
            {
                await Navigator.PushAsync<SelectorIncidenciasDiariasVM>(vm =>
                {
                    vm.SetSelectedItem(IncidenceSelected as IncidenciaDiaria);
                    vm.OnSelectedItem += (sender, incidenceSelected) =>
                    {
                        IncidenceSelected = incidenceSelected;
                        if (IncidenceSelected != null)
                        {
                            IncidenceName = IncidenceSelected.Nombre;
                        }
                        else
                        {
                            IncidenceName = null;
                        }
                    };
                });
            }
            else
            {
                await Navigator.PushAsync<SelectorIncidenciasPorHorasVM>(vm =>
                {
                    vm.SetSelectedItem(IncidenceSelected as IncidenciaPorHoras);
                    vm.OnSelectedItem += (sender, incidenceSelected) =>
                    {
                        IncidenceSelected = incidenceSelected;
                        if (IncidenceSelected != null)
                        {
                            IncidenceName = IncidenceSelected.Nombre;
                        }
                        else
                        {
                            IncidenceName = null;
                        }
                    };                    
                });
            }
        }

        /// <summary>
        /// The editor gets the current comment and writes every change back through its event. The
        /// comment cell shows the new text after the next rebuild.
        /// </summary>
        private async Task NavigateToEditor()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<EditorPageVM>(vm =>
            {
                vm.Text = Comment;
                vm.OnTextEditorChanged += (sender, text) => Comment = text;
            });
        }

        /// <summary>
        /// Both files are handed to the picker and come back through separate events, so the full
        /// image and the thumbnail can change independently.
        /// </summary>
        private async Task NavigateToPickPhoto()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorImagenPageVM>(vm =>
            {
                vm.ImagenMediaFile = ImagenMediaFile;
                vm.ImagenMediaFileThumb = ImagenMediaFileThumb;
                vm.OnImageSelected += (sender, media) => ImagenMediaFile = media;
                vm.OnImageThumbSelected += (sender, media) => ImagenMediaFileThumb = media;
            });
        }

        /// <summary>
        /// The incidence cell is shown only when the list for the current mode has at least one
        /// entry.
        /// </summary>
        private async Task ComprobarVisibilidadIncidencias()
        {
            IEnumerable<Incidencia> incidencias = null;
            if (DiaCompleto)
            {
                incidencias = await RecursosService.ObtenerIncidenciasDiariasAsync();
            }
            else
            {
                incidencias = await RecursosService.ObtenerIncidenciasPorHorasAsync();
            }
            

            IncidencesVisibility = incidencias.Any();
        }

        /// <summary>
        /// Checks the kept selection against the current list for the mode. If its Id is no longer
        /// listed, the selection is dropped and the name emptied; if it is, the name is refreshed
        /// from the list entry. Selections with Id -1 or lower are left untouched.
        /// </summary>
        private async Task ComprobarIncidenciasSeleccionadas()
        {
            if (IncidencesVisibility && IncidenceSelected != null && IncidenceSelected.Id > -1)
            {
                IEnumerable<Incidencia> incidencias = null;
                if (DiaCompleto)
                {
                    incidencias = await RecursosService.ObtenerIncidenciasDiariasAsync();
                }
                else
                {
                    incidencias = await RecursosService.ObtenerIncidenciasPorHorasAsync();
                }

                bool encontrado = incidencias.Any(incidencia => incidencia.Id.Equals(IncidenceSelected.Id));

                if (!encontrado)
                {
                    IncidenceSelected = null;
                    IncidenceName = string.Empty;
                }
                else
                {
                    Incidencia inc = incidencias.Where(incidencia => incidencia.Id.Equals(IncidenceSelected.Id)).FirstOrDefault();
                    IncidenceName = inc.Nombre;
                }
            }
        }

        #endregion
    }
}
