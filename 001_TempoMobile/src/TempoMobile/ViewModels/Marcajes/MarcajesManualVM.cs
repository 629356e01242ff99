/*
 * Backs a manual clock-in/clock-out form. It builds a single table group of cells: date, time, an
 * optional incidence, an optional task, a comment and an optional document. It reads the date and
 * time back out of those cells, validates the form, and sends a MarcajeRequest through
 * IMarcajesService with SENTIDO_DE_PASO_ENTRADA or SENTIDO_DE_PASO_SALIDA. Incidence, task,
 * comment and document values come back from pushed selector pages through event handlers that
 * only set fields. The table shows those values once CargarOpciones rebuilds it on a later
 * appearance or on resume. On a successful send the page is popped and Fecha is handed to the page
 * underneath through ExecuteAction.
 */
using Acr.UserDialogs;
using Autofac;
using Plugin.Media.Abstractions;
using FenveRix.Behaviors;
using FenveRix.Bootstrapping;
using FenveRix.Controls;
using FenveRix.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.Views;
using TempoMobile.Views.Cells;
using Xamarin.Forms;
using Incidencia = TempoMobile.Core.Models.Incidencia;
using Tarea = TempoMobile.Core.Models.Tarea;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesManualVM : BaseViewModelWithValidation
    {
        #region Constantes

        /// <summary>
        /// These strings serve as the Identificador of each table cell and as the change name
        /// passed to SetProperty. SetFechaYHoradeTabla finds the date and time cells by
        /// FECHA_IDENTIFICADOR and HORA_IDENTIFICADOR, so those must match the values given when
        /// InitializeTable creates the cells.
        /// </summary>
        public const string INCIDENCIA_IDENTIFICADOR = "Incidencia";
        public const string TAREA_IDENTIFICADOR = "Tarea";
        public const string COMENTARIO_IDENTIFICADOR = "Comentario";
        public const string DOCUMENTO_IDENTIFICADOR = "Documento";
        public const string HORA_IDENTIFICADOR = "Hora";
        public const string FECHA_IDENTIFICADOR = "Fecha";

        /// <summary>
        /// A selection is only rechecked against the server lists when its Id is greater than this
        /// value. A selected item with Id -1 or lower is left as it is.
        /// </summary>
        private const Int32 ID_CAMPO_NO_SELECCIONADO = -1;

        /// <summary>
        /// Sent as SentidoDePasoId. The entry value is also the only direction for which
        /// CheckValidAndReadyMarcaje enforces the mandatory-task permission.
        /// </summary>
        private const Int32 SENTIDO_DE_PASO_ENTRADA = 2;
        private const Int32 SENTIDO_DE_PASO_SALIDA = 3;

        #endregion

        #region Atributos

        private readonly IMarcajesService _marcajesService;
        private readonly IImageHelper _imageHelper;

        /// <summary>
        /// Nullable because they mirror the nullable picker cells. A cleared picker copied in by
        /// SetFechaYHoradeTabla becomes null here, and Validate then reports FECHA_INCORRECTA or
        /// HORA_INCORRECTA.
        /// </summary>
        private DateTime? _fecha;
        private TimeSpan? _hora;

        private Incidencia _incidenceSelected;
        private String _incidenciaName;
        private Tarea _tareaSelected;
        private String _tareaName;
        private String _comentario;
        private Boolean _tareaVisibility;
        private Boolean _incidencesVisibility;
        /// <summary>
        /// Holds the bytes sent with the request. InitializeTable reads Documento.Datos whenever
        /// _mediaFile is not null, so the photo callback sets both fields together.
        /// </summary>
        private Documento _documento;
        private MediaFile _mediaFile;
        private MediaFile _mediaFileThumb;

        private ItemGroupsViewModel _options;

        /// <summary>
        /// Makes the first OnAppearingAsync skip CargarOpciones. Every later appearance reloads the
        /// options and rebuilds the table.
        /// </summary>
        private Boolean _firstLoad;

        private String _entradaText;
        private String _salidaText;
        private Boolean _enabledSalida;
        private Boolean _permisoSeleccionarImagenDisponible;

        #endregion

        #region Propiedades Públicas

        public DateTime? Fecha
        {
            get { return _fecha; }
            set { SetProperty(ref _fecha, value, FECHA_IDENTIFICADOR); }
        }

        public TimeSpan? Hora
        {
            get { return _hora; }
            set { SetProperty(ref _hora, value, HORA_IDENTIFICADOR); }
        }

        public Incidencia IncidenceSelected
        {
            get { return _incidenceSelected; }
            set { SetProperty(ref _incidenceSelected, value); }
        }

        public String IncidenciaName
        {
            get { return _incidenciaName; }
            set { SetProperty(ref _incidenciaName, value); }
        }

        public Tarea TareaSelected
        {
            get { return _tareaSelected; }
            set { SetProperty(ref _tareaSelected, value); }
        }

        public String TareaName
        {
            get { return _tareaName; }
            set { SetProperty(ref _tareaName, value); }
        }

        public String Comentario
        {
            get { return _comentario; }
            set { SetProperty(ref _comentario, value, COMENTARIO_IDENTIFICADOR); }
        }

        public Boolean IncidencesVisibility
        {
            get { return _incidencesVisibility; }
            set { SetProperty(ref _incidencesVisibility, value); }
        }

        public Boolean TareaVisibility
        {
            get { return _tareaVisibility; }
            // Only ComprobarVisibilidadTareas sets this. It decides both whether the task cell is
            // shown and whether a stored task selection is rechecked.
            private set { SetProperty(ref _tareaVisibility, value); }
        }

        public Documento Documento
        {
            get { return _documento; }
            // This setter and the two MediaFile setters below assign directly instead of calling
            // SetProperty, so no change notification is raised. The document cell picks up a new
            // image only when InitializeTable runs again.
            set { _documento = value; }
        }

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

        public String EntradaText
        {
            get { return _entradaText; }
            set { SetProperty(ref _entradaText, value); }
        }

        public String SalidaText
        {
            get { return _salidaText; }
            set { SetProperty(ref _salidaText, value); }
        }

        /// <summary>
        /// CargarOpciones sets this to false while a task is selected. Out then returns without
        /// doing anything, so only entries can be sent with a task.
        /// </summary>
        public Boolean EnabledSalida
        {
            get { return _enabledSalida; }
            set { SetProperty(ref _enabledSalida, value); }
        }

        #endregion

        #region Commands

        public ICommand NavigateToListIncidencesCommand { get; private set; }
        public ICommand NavigateToListTareasCommand { get; private set; }
        public ICommand NavigateToEditorCommand { get; private set; }
        public ICommand AttachDocumentoCommand { get; private set; }
        public ICommand InCommand { get; private set; }
        public ICommand OutCommand { get; private set; }

        #endregion

        #region ItemsViewModel

        public ItemGroupsViewModel Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value); }
        }

        public Boolean PermisoSeleccionarImagenDisponible
        {
            get { return _permisoSeleccionarImagenDisponible; }
            private set { SetProperty(ref _permisoSeleccionarImagenDisponible, value); }
        }

        #endregion

        /// <summary>
        /// Services are resolved from the Autofac container, and each command wraps one of the
        /// async methods below. Options stays null here, so date and time are not read from cells
        /// until a table has been built.
        /// </summary>
        public MarcajesManualVM() : base(true)
        {
            _firstLoad = true;

            _marcajesService = Bootstrapper.Container.Resolve<IMarcajesService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();

            // Exit stays allowed until the first CargarOpciones recomputes it from the task
            // selection.
            EnabledSalida = true;

            InCommand = new Command(async () => await In());
            OutCommand = new Command(async () => await Out());
            NavigateToListIncidencesCommand = new Command(async () => await NavigateToListIncidences());
            NavigateToListTareasCommand = new Command(async () => await NavigateToListTareas());
            NavigateToEditorCommand = new Command(async () => await NavigateToEditor());
            AttachDocumentoCommand = new Command(async () => await NavigateToPickPhoto());
        }

        #region ViewModelBase
        /// <summary>
        /// Copies the picker values from the table before checking Fecha and Hora, so validation
        /// sees what the user currently has on screen. Each failed rule adds one message, and
        /// IsValid is true only when the list is empty. For example, a 201-character comment with
        /// both pickers set yields one error, COMENTARIO_MAX_LENGTH.
        /// </summary>
        public override void Validate()
        {
            Errors.Clear();

            if (Comentario != null && Comentario.Length > 200)
                Errors.Add(Textos.COMENTARIO_MAX_LENGTH);

            SetFechaYHoradeTabla();

            if (Fecha == null)
                Errors.Add(Textos.FECHA_INCORRECTA);

            if (Hora == null)
                Errors.Add(Textos.HORA_INCORRECTA);

            IsValid = !Errors.Any();
        }

        /// <summary>
        /// Texts are set on every appearance. Options are reloaded only from the second appearance
        /// on, which covers returning from the selector pages pushed by this view model.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            EstablecerTextosDeLaPantalla();

            if (!_firstLoad)
                await CargarOpciones();
            else
                _firstLoad = false;
        }

        /// <summary>
        /// On resume the texts are reset and the options are always reloaded, with no first-load
        /// check.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();

            await CargarOpciones();
        }

        #endregion

        private void EstablecerTextosDeLaPantalla()
        {
            Title = Textos.MANUAL;
            EntradaText = Textos.ENTRADA;
            SalidaText = Textos.SALIDA;
        }

        /// <summary>
        /// The incidence cell is shown whenever the service returns at least one incidence.
        /// </summary>
        private async Task ComprobarVisibilidadIncidencias()
        {
            IEnumerable<Incidencia> incidencia = await RecursosService.ObtenerIncidenciasAsync();

            IncidencesVisibility = incidencia.Count() > 0;
        }

        private async Task ComprobarVisibilidadTareas()
        {
            // Se permite añadir una tarea en el marcaje si es obligada o si hay tareas y el usuario tiene acceso a las tareas.

            IEnumerable<Tarea> tareas = await RecursosService.ObtenerTareasAsync();
            Boolean accesoTareas = ConfiguracionSettings.ACCESO_TAREAS;

            // With MARCAJE_TAREA_OBLIGADA true the cell is shown even when the task list is empty.
            // Without it, ACCESO_TAREAS false hides the cell even if tasks exist.
            TareaVisibility = PermisosSettings.MARCAJE_TAREA_OBLIGADA || (accesoTareas && tareas.Count() > 0);
        }

        /// <summary>
        /// Refreshes a stored selection against the current server lists. If the selected Id is no
        /// longer present, the selection and its name are cleared; otherwise the displayed name is
        /// replaced by the current Nombre. Each half runs only while its cell is visible, so a
        /// selection whose cell became hidden is kept untouched.
        /// </summary>
        private async Task ComprobarIncidenciasYTareasSeleccionadas()
        {
            if (IncidencesVisibility)
            {
                if (IncidenceSelected != null && IncidenceSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    IEnumerable<Incidencia> incidencias = await RecursosService.ObtenerIncidenciasAsync();

                    if (!incidencias.Any(incidencia => incidencia.Id.Equals(IncidenceSelected.Id)))
                    {
                        IncidenceSelected = null;
                        IncidenciaName = String.Empty;
                    }
                    else
                    {
                        Incidencia incidenciaEncontrada = incidencias.Where(inc => inc.Id.Equals(IncidenceSelected.Id)).FirstOrDefault();

                        IncidenciaName = incidenciaEncontrada.Nombre;
                    }
                }
            }

            if (TareaVisibility)
            {
                if (TareaSelected != null && TareaSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    IEnumerable<Tarea> tareas = await RecursosService.ObtenerTareasAsync();

                    if (!tareas.Any(tarea => tarea.Id.Equals(TareaSelected.Id)))
                    {
                        TareaSelected = null;
                        TareaName = String.Empty;
                    }
                    else
                    {
                        Tarea tareaEncontrada = tareas.Where(tarea => tarea.Id.Equals(TareaSelected.Id)).FirstOrDefault();

                        TareaName = tareaEncontrada.Nombre;
                    }
                }
            }
        }

        /// <summary>
        /// The order matters. The visibilities must be known before
        /// ComprobarIncidenciasYTareasSeleccionadas, which checks them, and before InitializeTable,
        /// which uses them to choose cells. EnabledSalida is computed last from the task selection
        /// as it stands after that recheck.
        /// </summary>
        private async Task CargarOpciones()
        {
            // Reads the document permission into PermisoSeleccionarImagenDisponible, which later
            // decides whether the document cell is added.
            ComprobarVisibilidadAdjuntarImagen();

            await ComprobarVisibilidadIncidencias();

            await ComprobarVisibilidadTareas();

            await ComprobarIncidenciasYTareasSeleccionadas();

            InitializeTable();

            EnabledSalida = TareaSelected == null;
        }

        private void ComprobarVisibilidadAdjuntarImagen()
        {
            PermisoSeleccionarImagenDisponible = PermisosSettings.ADJUNTAR_DOCUMENTOS_AL_MARCAJE;
        }

        /// <summary>
        /// Reads the current picker values first, so rebuilding the table keeps dates and times the
        /// user already edited instead of resetting them to stale property values. Each cell is
        /// created fresh with the current values, in the order date, time, incidence if visible,
        /// task if visible, comment, and document if permitted.
        /// </summary>
        private void InitializeTable()
        {
            SetFechaYHoradeTabla();

            ItemViewModel<SMNullableDatePickerCellModel> FechaViewModel = new ItemViewModel<SMNullableDatePickerCellModel>(Textos.FECHA, new SMNullableDatePickerCellModel(FECHA_IDENTIFICADOR) { MainLabel = Textos.FECHA, Date = Fecha }, typeof(SMNullableDatePickerCell));
            ItemViewModel<SMNullableTimePickerCellModel> HoraViewModel = new ItemViewModel<SMNullableTimePickerCellModel>(Textos.HORA, new SMNullableTimePickerCellModel(HORA_IDENTIFICADOR) { Text = Textos.HORA, Time = Hora, TimePickerEnable = true, Mode = TimePickerMode.Clock }, typeof(SMNullableTimePickerCell));
            ItemViewModel<SMLinearTextCellModel> IncidenciaViewModel = new ItemViewModel<SMLinearTextCellModel>(Textos.INCIDENCIA, new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR) { MainLabel = Textos.INCIDENCIA, SecondaryLabel = IncidenciaName, DisclosureVisibility = true, ClickCommand = NavigateToListIncidencesCommand }, typeof(SMLinearTextCell));
            ItemViewModel<SMLinearTextCellModel> TareaViewModel = new ItemViewModel<SMLinearTextCellModel>(Textos.TAREA, new SMLinearTextCellModel(TAREA_IDENTIFICADOR) { MainLabel = Textos.TAREA, SecondaryLabel = TareaName, DisclosureVisibility = true, ClickCommand = NavigateToListTareasCommand }, typeof(SMLinearTextCell));
            ItemViewModel<SMLinearTextCellModel> ComentarioViewModel = new ItemViewModel<SMLinearTextCellModel>(Textos.COMENTARIO, new SMLinearTextCellModel(COMENTARIO_IDENTIFICADOR) { MainLabel = Textos.COMENTARIO, SecondaryLabel = Comentario, DisclosureVisibility = true, ClickCommand = NavigateToEditorCommand }, typeof(SMLinearTextCell));

            SMLinearTextCellAndImageModel documentoModel = new SMLinearTextCellAndImageModel(DOCUMENTO_IDENTIFICADOR) { MainLabel = Textos.DOCUMENTO, DisclosureVisibility = true, ClickCommand = AttachDocumentoCommand };

            if (ImagenMediaFile != null)
            {
                // The factory builds a new MemoryStream over the same byte array on each call, so
                // the image can be loaded more than once.
                documentoModel.ImageSource = ImageSource.FromStream(() => new MemoryStream(Documento.Datos));
            }
            else
            {
                documentoModel.ImageSource = null;
            }

            ItemViewModel<SMLinearTextCellAndImageModel> documentoViewModel = new ItemViewModel<SMLinearTextCellAndImageModel>(Textos.DOCUMENTO, documentoModel, typeof(SMLinearTextCellAndImage));


            List<IItemViewModel> itemsManualEmplazamientos = new List<IItemViewModel>
            {
                FechaViewModel,
                HoraViewModel
            };

            if (IncidencesVisibility)
                itemsManualEmplazamientos.Add(IncidenciaViewModel);

            if (TareaVisibility)
                itemsManualEmplazamientos.Add(TareaViewModel);

            itemsManualEmplazamientos.Add(ComentarioViewModel);

            if (PermisoSeleccionarImagenDisponible)
                itemsManualEmplazamientos.Add(documentoViewModel);

            List<ItemGroupViewModel> groups = new List<ItemGroupViewModel>
            {
                new ItemGroupViewModel(Textos.MARCAJE_MANUAL, itemsManualEmplazamientos)
            };

            // Replacing the whole Options object, rather than editing its groups, is what raises
            // the change notification for the bound list.
            Options = new ItemGroupsViewModel("MarcajeManual") { Groups = groups };
        }

        private async Task In()
        {
            // Entries skip the EnabledSalida check that exits have.
            if (CheckValidAndReadyMarcaje(SENTIDO_DE_PASO_ENTRADA))
                await RealizarMarcaje(SENTIDO_DE_PASO_ENTRADA);
        }

        private async Task Out()
        {
            if (!EnabledSalida)
                return;

            if (CheckValidAndReadyMarcaje(SENTIDO_DE_PASO_SALIDA))
                await RealizarMarcaje(SENTIDO_DE_PASO_SALIDA);
        }

        /// <summary>
        /// IsBusy is true while RealizarMarcaje is running, which blocks a second submit. Only the
        /// first validation error is shown. The mandatory-task rule applies to entries only, so an
        /// exit with no task passes even when tasks are required.
        /// </summary>
        private Boolean CheckValidAndReadyMarcaje(int sentidoDePaso)
        {
            if (IsBusy)
                return false;

            Validate();

            if (!IsValid)
            {
                ShowAlert(Errors.First(), Textos.ERROR, Textos.ACEPTAR);

                return false;
            }

            if (PermisosSettings.MARCAJE_TAREA_OBLIGADA && sentidoDePaso == SENTIDO_DE_PASO_ENTRADA && TareaSelected == null)
            {
                ShowAlert(Textos.MARCAJE_TAREA_OBLIGADA, Textos.ERROR, Textos.ACEPTAR);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs on a worker task and reads the table once more before building the request.
        /// Fecha.Value plus Hora.Value adds the time of day to the date; for example, a Fecha at
        /// midnight plus a Hora of 08:30 gives that day at 08:30. Both values rely on Validate
        /// having already rejected nulls.
        /// </summary>
        private Task<MarcajeRequest> ObtenerObjetoPeticionMarcaje(int pSentidoDePaso)
        {
            return Task.Run(() =>
            {
                SetFechaYHoradeTabla();

                MarcajeRequest marcaje = new MarcajeRequest
                {
                    UsuarioId = UsuarioSettings.ID,
                    Fecha = Fecha.Value + Hora.Value,
                    IncidenciaId = IncidenceSelected != null ? (Int32?)IncidenceSelected.Id : null,
                    TareaId = TareaSelected != null ? (Int32?)TareaSelected.Id : null,
                    Comentario = Comentario,
                    Documento = Documento,
                    SentidoDePasoId = pSentidoDePaso
                };

                return marcaje;
            });
        }

        /// <summary>
        /// Sets IsBusy for the whole request and shows a loading dialog that is disposed when the
        /// using block ends. An exception is sent to CrashReport and leaves response null, so no
        /// alert is shown in that case. A successful response pops this page and passes Fecha to
        /// ExecuteAction on the page revealed underneath.
        /// </summary>
        private async Task RealizarMarcaje(Int32 sentidoDePaso)
        {
            IsBusy = true;

            WebClientResult response = null;
            using (ShowLoading(Textos.REALIZANDO_MARCAJE))
            {

                try
                {
                    MarcajeRequest marcajeRequest = await ObtenerObjetoPeticionMarcaje(sentidoDePaso);

                    response = await _marcajesService.RealizarMarcajeAsync(marcajeRequest);
                }
                catch (Exception ex)
                {
                    CrashReport.Instance.Send(ex);
                }


                if (response == null)
                {
                }
                else if (response.Success)
                {
                    await (await Navigator.PopAsync()).To.ExecuteAction(Fecha);
                }
                else if (response.WebApiException != null && !response.WebApiException.IsUnauthorized)
                {
                    // The server's error message is preferred, and the exception's own Message is
                    // used when that text is null or empty. Unauthorized errors fall through every
                    // branch and show nothing here.
                    String mensajeError = String.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;

                    AlertConfig alertConfig = new AlertConfig
                    {
                        Message = mensajeError ?? String.Empty,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR
                    };

                    ShowAlert(alertConfig);
                }
                else if (response.NoConnectivity)
                {
                    AlertConfig alertConfig = new AlertConfig
                    {
                        Message = response.NoServerConnectivity ? Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR
                    };

                    ShowAlert(alertConfig);
                }

                // This is reached on every branch that returns normally, so the form is unlocked
                // again after a failure and the user can retry.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Each navigation method sets SkipNextBaseDataUpdateOnResume before pushing its page, then
        /// subscribes to that page's result event. The handlers only store values, and the table
        /// shows them once the returning OnAppearingAsync runs CargarOpciones.
        /// </summary>
        private async Task NavigateToListIncidences()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorIncidencesVM>(vm =>
            {
                vm.SetSelectedItem(IncidenceSelected);
                vm.OnSelectedItem += (sender, incidenceSelected) =>
                {
                    IncidenceSelected = incidenceSelected;

                    if (IncidenceSelected != null)
                    {
                        // When the version check passes and a different incidence replaces one
                        // that already had a name, the comment is cleared. For example, switching
                        // from A to B clears it, while a first selection (name still empty) or
                        // re-picking A keeps it.
                        if (ValidatorsHelpers.IsRequiredFromVersion9() && !String.IsNullOrEmpty(IncidenciaName) && IncidenciaName != IncidenceSelected.Nombre)
                        {
                            Comentario = null;
                        }

                        IncidenciaName = IncidenceSelected.Nombre;
                    }
                    else
                    {
                        // Clearing the selection from the picker also clears the name, so the cell
                        // shows nothing after the rebuild.
                        IncidenciaName = null;
                    }
                };
            }, null, noAnimation: true);
        }

        private async Task NavigateToListTareas()
        {
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorTareasVM>(vm =>
            {
                vm.SetSelectedItem(TareaSelected);
                vm.OnSelectedItem += (sender, tareaSelected) =>
                {
                    // A non-null task selected here makes CargarOpciones turn EnabledSalida off on
                    // return.
                    TareaSelected = tareaSelected;

                    if (TareaSelected != null)
                    {
                        TareaName = TareaSelected.Nombre;
                    }
                    else
                    {
                        TareaName = null;
                    }
                };
            }, null, noAnimation: true);
        }

        private async Task NavigateToEditor()
        {
            SkipNextBaseDataUpdateOnResume = true;

            // The editor starts with the current comment, and each change it reports overwrites
            // Comentario. The length rule is only checked later, in Validate.
            await Navigator.PushAsync<EditorPageVM>(vm =>
            {
                vm.Text = Comentario;
                vm.OnTextEditorChanged += (sender, text) =>
                    {
                        Comentario = text;
                    };
            }, null, noAnimation: true);
        }

        private async Task NavigateToPickPhoto()
        {
            SkipNextBaseDataUpdateOnResume = true;

            // The picker receives the current Documento. The callback either clears both the
            // document and the media file or replaces them, keeping the pair consistent for
            // InitializeTable.
            await Navigator.PushAsync<SelectorDocumentoPageVM>(vm =>
            {
                vm.Documento = Documento;
                vm.OnDocumentoSelected += (sender, media) =>
                    {
                        ImagenMediaFile = media;

                        if (media == null)
                        {
                            Documento = null;
                        }
                        else
                        {
                            // The marker is removed from the name that is sent; for example,
                            // IMG_1_compressed.jpg becomes IMG_1.jpg.
                            String fileName = Path.GetFileName(media.Path);
                            if (fileName.Contains("_compressed"))
                            {
                                fileName = fileName.Replace("_compressed", String.Empty);
                            }

                            // The bytes are read from the media before the temporary compressed
                            // file is deleted below.
                            Documento = new Documento
                            {
                                CodigoInterno = -1,
                                NombreDocumento = fileName,
                                Datos = _imageHelper.ObtenerBytes(media),
                                ContentType = "image/pjpeg"
                            };

                            //ELIMINAR ARCHIVO TEMPORAL
                            if (media != null && media.Path.Contains("_compressed"))
                            {
                                // Only files whose path contains the marker are deleted. The path
                                // is checked again because the display name above was already
                                // changed.
                                _imageHelper.Eliminar(media.Path);
                            }
                        }
                    };

                vm.OnDocumentoThumbSelected += (sender, media) =>
                {
                    // The thumbnail is only stored; neither the table nor the request reads it.
                    ImagenMediaFileThumb = media;
                };
            }, null, noAnimation: true);
        }

        /// <summary>
        /// Does nothing until a table exists. It then reads the first group and copies Date and
        /// Time from the cells whose Identificador matches. It relies on that group always
        /// containing both cells, which InitializeTable always adds first.
        /// </summary>
        private void SetFechaYHoradeTabla()
        {
            if (Options != null && Options.Groups != null && Options.Groups.Any())
            {
                ItemGroupViewModel group = Options.Groups.ElementAt(0);

                IItemViewModel fechaView = group.FirstOrDefault(item => item.Item.Identificador == FECHA_IDENTIFICADOR);
                IItemViewModel horaView = group.FirstOrDefault(item => item.Item.Identificador == HORA_IDENTIFICADOR);

                Fecha = ((SMNullableDatePickerCellModel)fechaView.Item).Date;
                Hora = ((SMNullableTimePickerCellModel)horaView.Item).Time;
            }
        }
    }
}
