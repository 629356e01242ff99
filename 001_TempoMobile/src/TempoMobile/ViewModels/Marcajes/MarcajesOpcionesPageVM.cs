/*
 * View model for an options page that holds an optional Incidencia, Tarea, comment and attached
 * image, and shows them as one group of tappable cells in Options. Each cell opens a modal
 * selector or editor page. That page reports its choice back through an event handler attached
 * when the page is pushed, and every change is then broadcast through MessagingCenter as a
 * MarcajesOpcionesModel under the message "Opciones". State can be seeded with InitOptionsModel.
 * The first OnAppearingAsync only sets the texts; later appearances and every resume run
 * CargarOpciones. CargarOpciones decides which rows are visible from settings and service lists,
 * rechecks the current selections, rebuilds the cells and broadcasts.
 */
using Autofac;
using AutoMapper;
using FenveRix.Behaviors;
using FenveRix.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Models;
using TempoMobile.Models.Marcajes;
using TempoMobile.ViewModels.Base;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesOpcionesPageVM : TMBaseViewModel
    {
        #region Constants

        /// <summary>
        /// Names passed to SetProperty so change notifications carry these exact strings; the
        /// *_IDENTIFICADOR values below instead tag each cell model built in Initialize.
        /// </summary>
        public const string INCIDENCE_LABEL_PROPERTY_NAME = "IncidenceLabel";
        public const string TAREA_LABEL_PROPERTY_NAME = "TareaLabel";
        public const string COMMENT_LABEL_PROPERTY_NAME = "CommentLabel";
        public const string ATTACH_PHOTO_LABEL_PROPERTY_NAME = "AttachPhotoLabel";
        public const string COMMENT_PROPERTY_NAME = "Comment";
        public const string INCIDENCE_SELECTED_PROPERTY_NAME = "IncidenceSelected";
        public const string INCIDENCE_NAME_PROPERTY_NAME = "IncidenceName";
        public const string TAREA_SELECTED_PROPERTY_NAME = "TareaSelected";
        public const string TAREA_NAME_PROPERTY_NAME = "TareaName";
        public const string MARCAJE_IMAGE_PROPERTY_NAME = "MarcajeImage";
        public const string VISIBILITY_DELETE_BUTTON_PROPERTY_NAME = "VisibilityDeleteButton";
        public const string TAREA_VISIBILITY_PROPERTY_NAME = "TareaVisibility";
        public const string PERMISO_SELECCIONAR_IMAGEN_DISPONIBLE_PROPERTY_NAME = "PermisoSeleccionarImagenDisponible";
        public const string INCIDENCES_VISIBILITY_PROPERTY_NAME = "IncidencesVisibility";
        public const string OPTIONS_PROPERTY_NAME = "Options";
        public const string INCIDENCIA_IDENTIFICADOR = "Incidencia";
        public const string TAREA_IDENTIFICADOR = "Tarea";
        public const string COMENTARIO_IDENTIFICADOR = "Comentario";
        public const string ADJUNTAR_FOTO_IDENTIFICADOR = "AdjuntarFoto";

        /// <summary>
        /// Only selections whose Id is greater than this are rechecked against the service lists; a
        /// selection with Id -1 is kept as is.
        /// </summary>
        private const int ID_CAMPO_NO_SELECCIONADO = -1;
        #endregion

        #region Variables

        private string _incidenceLabel;
        private string _tareaLabel;
        private string _commentLabel;
        private string _comment;
        private Incidencia _incidenceSelected;
        private string _incidenceName;
        private Tarea _tareaSelected;
        private string _tareaName;
        private string _attachPhotoLabel;

        /// <summary>
        /// Full image picked for the entry, and on the next line its thumbnail; the thumbnail is
        /// never included in the broadcast model.
        /// </summary>
        private Plugin.Media.Abstractions.MediaFile _mediaFile;
        private Plugin.Media.Abstractions.MediaFile _mediaFileThumb;
        private bool _tareaVisibility;
        private bool _incidencesVisibility;
        private ItemGroupsViewModel _options;
        private bool _permisoSeleccionarImagenDisponible;
        /// <summary>
        /// True until the first OnAppearingAsync, which skips loading options once and clears it.
        /// </summary>
        private bool _firstLoad;
        #endregion

        #region Services

        readonly IImageHelper imageHelper;

        #endregion

        #region Properties

        public string IncidenceLabel
        {
            get { return _incidenceLabel; }
            set { SetProperty(ref _incidenceLabel, value, INCIDENCE_LABEL_PROPERTY_NAME); }
        }

        public string TareaLabel
        {
            get { return _tareaLabel; }
            set { SetProperty(ref _tareaLabel, value, TAREA_LABEL_PROPERTY_NAME); }
        }

        public string CommentLabel
        {
            get { return _commentLabel; }
            set { SetProperty(ref _commentLabel, value, COMMENT_LABEL_PROPERTY_NAME); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value, COMMENT_PROPERTY_NAME); }
        }

        public Incidencia IncidenceSelected
        {
            get { return _incidenceSelected; }
            set
            {
                SetProperty(ref _incidenceSelected, value, INCIDENCE_SELECTED_PROPERTY_NAME);
            }
        }

        public string IncidenceName
        {
            get { return _incidenceName; }
            set
            {
                SetProperty(ref _incidenceName, value, INCIDENCE_NAME_PROPERTY_NAME);
            }
        }

        /// <summary>
        /// Set only from whether the service returned any incidencias; hides or shows the incidence
        /// row on the next rebuild.
        /// </summary>
        public bool IncidencesVisibility {
            get { return _incidencesVisibility; }
            set
            {
                SetProperty(ref _incidencesVisibility, value, INCIDENCES_VISIBILITY_PROPERTY_NAME);
            }
        }

        /// <summary>
        /// Private setter: only ComprobarVisibilidadTareas decides this, from a permission, an
        /// access setting and the task list.
        /// </summary>
        public bool TareaVisibility
        {
            get { return _tareaVisibility; }
            private set
            {
                SetProperty(ref _tareaVisibility, value, TAREA_VISIBILITY_PROPERTY_NAME);
            }
        }
        public Tarea TareaSelected
        {
            get { return _tareaSelected; }
            set
            {
                SetProperty(ref _tareaSelected, value, TAREA_SELECTED_PROPERTY_NAME);
            }
        }

        public string TareaName
        {
            get { return _tareaName; }
            set
            {
                SetProperty(ref _tareaName, value, TAREA_NAME_PROPERTY_NAME);
            }
        }

        public string AttachPhotoLabel
        {
            get { return _attachPhotoLabel; }
            set { SetProperty(ref _attachPhotoLabel, value, ATTACH_PHOTO_LABEL_PROPERTY_NAME); }
        }

        /// <summary>
        /// Unlike the other properties these setters raise no change notification; the image
        /// reaches the UI only when Initialize builds a new cell.
        /// </summary>
        public Plugin.Media.Abstractions.MediaFile ImagenMediaFile
        {
            get { return _mediaFile; }
            set {
                _mediaFile = value;
            }
        }

        public Plugin.Media.Abstractions.MediaFile ImagenMediaFileThumb
        {
            get { return _mediaFileThumb; }
            set
            {
                _mediaFileThumb = value;
            }
        }

        public ICommand NavigateToListIncidencesCommand { get; private set; }
        public ICommand NavigateToListTareasCommand { get; private set; }
        public ICommand NavigateToEditorCommand { get; private set; }
        public ICommand AttachPhotoCommand { get; private set; }
        public ICommand ResetCommand { get; private set; }

        /// <summary>
        /// Initialize replaces this whole object instead of changing its groups, so the setter's
        /// notification tells the view to rebind.
        /// </summary>
        public ItemGroupsViewModel Options
        {
            get { return _options; }
            set { SetProperty(ref _options, value, OPTIONS_PROPERTY_NAME); }
        }

        public bool PermisoSeleccionarImagenDisponible
        {
            get { return _permisoSeleccionarImagenDisponible; }
            private set {
                SetProperty(ref _permisoSeleccionarImagenDisponible, value, PERMISO_SELECCIONAR_IMAGEN_DISPONIBLE_PROPERTY_NAME);
            }
        }
        #endregion

        /// <summary>
        /// Commands are created once here; each async command starts the navigation method, and the
        /// command itself does not wait for it.
        /// </summary>
        public MarcajesOpcionesPageVM() : base(true)
        {
            Title = TempoMobile.Core.TMSettings.Textos.OPCIONES;
            imageHelper = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IImageHelper>();
            _firstLoad = true;
            NavigateToListIncidencesCommand = new Command(async () => await NavigateToListIncidences());
            NavigateToListTareasCommand = new Command(async () => await NavigateToListTareas());
            NavigateToEditorCommand = new Command(async () => await NavigateToEditor());
            AttachPhotoCommand = new Command(async () => await NavigateToPickPhoto());
            ResetCommand = new Command(ResetForm);
        }

        /// <summary>
        /// On the first appearance the options are not loaded. For example, the first call only
        /// clears _firstLoad; a second call, such as after a modal page closes, runs
        /// CargarOpciones.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            EstablecerTextosDeLaPantalla();
            if (!_firstLoad)
            {
                await CargarOpciones();
            }
            else
            {
                _firstLoad = false;
            }
        }

        /// <summary>
        /// Unlike OnAppearingAsync, a resume always reloads, with no first-load check.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();
            await CargarOpciones();
        }

        /// <summary>
        /// Order matters: the visibility flags must be set before
        /// ComprobarIncidenciasYTareasSeleccionadas, which only rechecks visible kinds, and before
        /// Initialize, which picks rows from them. UpdateOptionsModel comes last so listeners see
        /// any selection that was just cleared.
        /// </summary>
        private async Task CargarOpciones()
        {
            ComprobarVisibilidadAdjuntarImagen();
            await ComprobarVisibilidadIncidencias();
            await ComprobarVisibilidadTareas();
            await ComprobarIncidenciasYTareasSeleccionadas();

            Initialize();
            UpdateOptionsModel();
        }

        /// <summary>
        /// Builds every cell from the values current at this moment. The selection callbacks do not
        /// call this; it runs from CargarOpciones and ResetForm.
        /// </summary>
        private void Initialize()
        {
            var incidencia = new ItemViewModel<SMLinearTextCellModel>(TempoMobile.Core.TMSettings.Textos.INCIDENCIA,
                new SMLinearTextCellModel(INCIDENCIA_IDENTIFICADOR)
                {
                    MainLabel = TempoMobile.Core.TMSettings.Textos.INCIDENCIA,
                    SecondaryLabel = IncidenceName,
                    DisclosureVisibility = true,
                    ClickCommand = NavigateToListIncidencesCommand
                },
                typeof(SMLinearTextCell)
            );

            var tarea = new ItemViewModel<SMLinearTextCellModel>(TempoMobile.Core.TMSettings.Textos.TAREA,
                new SMLinearTextCellModel(TAREA_IDENTIFICADOR)
                {
                    MainLabel = TempoMobile.Core.TMSettings.Textos.TAREA,
                    SecondaryLabel = TareaName,
                    DisclosureVisibility = true,
                    ClickCommand = NavigateToListTareasCommand
                },
                typeof(SMLinearTextCell)
            );

            var comentario = new ItemViewModel<SMLinearTextCellModel>(TempoMobile.Core.TMSettings.Textos.COMENTARIO,
                new SMLinearTextCellModel(COMENTARIO_IDENTIFICADOR)
                {
                    MainLabel = TempoMobile.Core.TMSettings.Textos.COMENTARIO,
                    SecondaryLabel = Comment,
                    DisclosureVisibility = true,
                    ClickCommand = NavigateToEditorCommand
                },
                typeof(SMLinearTextCell)
            );

            var imageModel = new SMLinearTextCellAndImageModel(ADJUNTAR_FOTO_IDENTIFICADOR)
            {
                MainLabel = TempoMobile.Core.TMSettings.Textos.DOCUMENTO,
                DisclosureVisibility = true,
                ClickCommand = AttachPhotoCommand
            };

            // The image is set only when a file exists; the lambda opens the stream only when the
            // image is loaded, taking the thumbnail when there is one.
            if (ImagenMediaFileThumb != null || ImagenMediaFile != null)
            {
                imageModel.ImageSource =
                        ImageSource.FromStream(() => ImagenMediaFileThumb?.GetStream()) ??
                            ImageSource.FromStream(() => ImagenMediaFile?.GetStream());
            }

            var adjuntarImagen = new ItemViewModel<SMLinearTextCellAndImageModel>(TempoMobile.Core.TMSettings.Textos.DOCUMENTO,
                imageModel,
                typeof(SMLinearTextCellAndImage)
            );

            // Row order is incidence, task, comment (always present), then image. For example,
            // with no incidencias, tasks visible and the permission off, the group holds task and
            // comment.
            var items = new List<IItemViewModel>();
            if (IncidencesVisibility)
            {
                items.Add(incidencia);
            }
            if (TareaVisibility)
            {
                items.Add(tarea);
            }
            items.Add(comentario);
            if (PermisoSeleccionarImagenDisponible)
            {
                items.Add(adjuntarImagen);
            }

            var itemGroups = new List<ItemGroupViewModel>
            {
                new ItemGroupViewModel(TempoMobile.Core.TMSettings.Textos.OPCIONES, items)
            };

            Options = new ItemGroupsViewModel(TempoMobile.Core.TMSettings.Textos.OPCIONES)
            {
                Groups = itemGroups
            };
        }

        /// <summary>
        /// Reads every label from TMSettings.Textos on each call, so the texts follow whatever
        /// those settings hold at appearance or resume time.
        /// </summary>
        private void EstablecerTextosDeLaPantalla()
		{
            Title = TempoMobile.Core.TMSettings.Textos.OPCIONES;
            IncidenceLabel = TempoMobile.Core.TMSettings.Textos.INCIDENCIA;
            TareaLabel = TempoMobile.Core.TMSettings.Textos.TAREA;
            CommentLabel = TempoMobile.Core.TMSettings.Textos.COMENTARIO;
            AttachPhotoLabel = TempoMobile.Core.TMSettings.Textos.ADJUNTAR_IMAGEN;
        }

		#region Navigation

		private async Task NavigateToListIncidences()
        {
            // Each navigation method sets this flag before pushing its modal page.
            SkipNextBaseDataUpdateOnResume = true;

            await Navigator.PushAsync<SelectorIncidencesVM>
                (
                    vm =>
                    {
						// Runs on the new selector instance for each push, so a handler is
						// attached to that instance only and receives the choice made there.
						vm.SetSelectedItem(IncidenceSelected);
						vm.OnSelectedItem += (sender, incidenceSelected) =>
                        {
                            IncidenceSelected = incidenceSelected;
                            if (IncidenceSelected != null)
                            {
                                // From version 9 on, choosing an incidence different from the one
                                // already named clears the comment. For example, name "A" then
                                // choosing "B" sets Comment to null; choosing "A" again, or making
                                // a first choice while the name is empty, keeps it.
                                if (ValidatorsHelpers.IsRequiredFromVersion9())
                                {
                                    if (!string.IsNullOrEmpty(IncidenceName))
                                    {
                                        if (IncidenceName != IncidenceSelected.Nombre)
                                        {
                                            Comment = null;
                                        }
                                    }
                                }
                                // Updated only after the comparison above, which needs the
                                // previous name.
                                IncidenceName = IncidenceSelected.Nombre;
                            }
                            else
                            {
                                IncidenceName = null;
                            }
                            // Broadcasts the new choice at once; the cells themselves are rebuilt
                            // later by CargarOpciones.
                            UpdateOptionsModel();
                        };
                    },
                    showModal: true
                );
        }

        private async Task NavigateToListTareas()
        {
			SkipNextBaseDataUpdateOnResume = true;

			await Navigator.PushAsync<SelectorTareasVM>
                (
                    vm => {
						// Preselects the current task in the selector; a null choice from the
						// selector clears the name below.
						vm.SetSelectedItem(TareaSelected);
						vm.OnSelectedItem += (sender, languageSelected) =>
                        {
                            TareaSelected = languageSelected;
                            if (TareaSelected != null)
                            {
                                TareaName = TareaSelected.Nombre;
                            }
                            else
                            {
                                TareaName = null;
                            }
                            UpdateOptionsModel();
                        };
                    },
                    showModal: true
                );
        }

        private async Task NavigateToEditor()
        {
			SkipNextBaseDataUpdateOnResume = true;

			await Navigator.PushAsync<EditorPageVM>(
                    vm =>
                    {
						// Seeds the editor with the current comment; every reported change
						// replaces Comment and is broadcast.
						vm.Text = Comment;
						vm.OnTextEditorChanged += (sender, text) =>
                        {
                            Comment = text;
                            UpdateOptionsModel();
                        };
                    },
                    showModal: true
                );
        }

        private async Task NavigateToPickPhoto()
        {
			SkipNextBaseDataUpdateOnResume = true;

			await Navigator.PushAsync<SelectorImagenPageVM>
                (
                    vm =>
                    {
                        vm.ImagenMediaFile = ImagenMediaFile;
                        vm.ImagenMediaFileThumb = ImagenMediaFileThumb;
                        // Only a new full image triggers a broadcast. A new thumbnail is just
                        // stored, and is shown at the next rebuild.
                        vm.OnImageSelected += (sender, media) =>
                        {
                            ImagenMediaFile = media;
                            UpdateOptionsModel();
                        };
                        vm.OnImageThumbSelected += (sender, media) =>
                        {
                            ImagenMediaFileThumb = media;
                        };
                    },
                    showModal: true
                );
        }
		#endregion

		/// <summary>
		/// A null model leaves all state untouched. A null incidence or task gives an empty name,
		/// and the full image becomes the thumbnail only if no thumbnail is set yet. Nothing is
		/// rebuilt or broadcast here.
		/// </summary>
		public async Task InitOptionsModel(MarcajesOpcionesModel options)
        {
            if (options != null)
            {
                IncidenceSelected = options.Incidence;
                IncidenceName = IncidenceSelected != null ? IncidenceSelected.Nombre : string.Empty;
                TareaSelected = options.Tarea;
                TareaName = TareaSelected != null ? TareaSelected.Nombre : string.Empty;
                Comment = options.Comment;

                ImagenMediaFile = options.ImagenMediaFile;
                if (ImagenMediaFile != null && ImagenMediaFileThumb == null)
                {
                    ImagenMediaFileThumb = ImagenMediaFile;
                }
            }

        }

        /// <summary>
        /// Sends a fresh model as both sender and payload under "Opciones"; the thumbnail is not
        /// part of it.
        /// </summary>
        private void UpdateOptionsModel()
        {
            MessagingCenter.Send(
                new MarcajesOpcionesModel()
                {
                    Incidence = IncidenceSelected,
                    Tarea = TareaSelected,
                    Comment = Comment,
                    ImagenMediaFile = ImagenMediaFile
                },
                "Opciones");
        }

        /// <summary>
        /// Names are set to empty strings, while the comment and files become null. The visibility
        /// flags are kept, so Initialize rebuilds the same rows, now blank.
        /// </summary>
        private void ResetForm()
        {
            IncidenceName = string.Empty;
            TareaName = string.Empty;
            IncidenceSelected = null;
            TareaSelected = null;
            Comment = null;
            ImagenMediaFile = null;
            ImagenMediaFileThumb = null;

            Initialize();

            // An empty model tells listeners that every option was cleared.
            MessagingCenter.Send(
                new MarcajesOpcionesModel(),
                "Opciones");
        }

        #region Validaciones de obligatoriedad campos
        
        /// <summary>
        /// Only reads the permission setting; no service call.
        /// </summary>
        private void ComprobarVisibilidadAdjuntarImagen()
        {
            PermisoSeleccionarImagenDisponible = TempoMobile.Core.TMSettings.PermisosSettings.ADJUNTAR_DOCUMENTOS_AL_MARCAJE;
        }

        private async Task ComprobarVisibilidadIncidencias()
        {
            var incidencias = await RecursosService.ObtenerIncidenciasAsync();
            // Count() over the result; an empty list hides the incidence row.
            IncidencesVisibility = incidencias.Count() > 0;
        }

        private async Task ComprobarVisibilidadTareas()
        {
            // When this setting is true the row is hidden without calling the service. Otherwise
            // the access setting and a non-empty list are both needed.
            if (TempoMobile.Core.TMSettings.PermisosSettings.MARCAJE_TAREA_OBLIGADA)
            {
                TareaVisibility = false;
            }
            else
            {
                var tareas = await RecursosService.ObtenerTareasAsync();
                var accesoTareas = TempoMobile.Core.TMSettings.ConfiguracionSettings.ACCESO_TAREAS;
                TareaVisibility = accesoTareas && tareas.Count() > 0;
            }
        }

        /// <summary>
        /// Rechecks saved selections against fresh service lists. A selection whose Id is no longer
        /// listed is cleared, for example selected Id 5 against a list of 3 and 7. Otherwise its
        /// name is refreshed from the listed entry. Hidden kinds keep their selection unchanged.
        /// </summary>
        private async Task ComprobarIncidenciasYTareasSeleccionadas()
        {

            if (IncidencesVisibility)
            {
                if (IncidenceSelected != null && IncidenceSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    // The list is fetched again here, separately from the fetch in
                    // ComprobarVisibilidadIncidencias.
                    var incidencias = await RecursosService.ObtenerIncidenciasAsync();
                    if (!incidencias.Any(incidencia => incidencia.Id.Equals(IncidenceSelected.Id)))
                    {
                        IncidenceSelected = null;
                        IncidenceName = string.Empty;
                    }
                    else
                    {
                        // Cannot be null here because Any above found a matching Id.
                        Incidencia incidencia = incidencias.Where(inc => inc.Id.Equals(IncidenceSelected.Id)).FirstOrDefault();
                        IncidenceName = incidencia.Nombre;
                    }
                }
            }

            if (TareaVisibility)
            {
                if (TareaSelected != null && TareaSelected.Id > ID_CAMPO_NO_SELECCIONADO)
                {
                    var tareas = await RecursosService.ObtenerTareasAsync();
                    // Same rule as for incidences: a task id missing from the new list clears both
                    // the selection and its name.
                    if (!tareas.Any(tarea => tarea.Id.Equals(TareaSelected.Id)))
                    {
                        TareaSelected = null;
                        TareaName = string.Empty;
                    }
                    else
                    {
                        // Non-null because the Any check above matched this Id.
                        Tarea tarea = tareas.Where(t => t.Id.Equals(TareaSelected.Id)).FirstOrDefault();
                        TareaName = tarea.Nombre;
                    }

                }
            }

        }
        #endregion
    }
}
