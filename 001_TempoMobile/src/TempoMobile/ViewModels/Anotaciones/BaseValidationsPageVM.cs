using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using AutoMapper;
using Autofac;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Controls;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models.Anotaciones;
using TempoMobile.ViewModels.Base;
using TempoMobile.ViewModels.Marcajes;
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using CrashReport = TempoMobile.Core.CrashReporting.CrashReport;

namespace TempoMobile.ViewModels.Anotaciones
{
    /// <summary>
    /// Base view model for validations anottaciones
    /// </summary>
    public abstract class BaseValidationsPageVM<T> : TMBaseViewModel where T : class, IValidationsResponse
    {
        #region Read Only Fields
            /// <summary>
            /// _annotationsService
            /// </summary>
        protected readonly IAnotacionesService _annotationsService;
            /// <summary>
            /// _webClientCaller
            /// </summary>
        protected readonly IWebClientCaller _webClientCaller;
        #endregion

        #region Fields
        private TempoMobile.Models.Anotaciones.ValidationCellModel _selectedItem;
        private Command selectedAnnotatonCommand;
        private Command loadMoreAnnotationsCommand;
        private Command currentPageChangedCommand;
            /// <summary>
            /// The search command
            /// </summary>
        private Command searchCommand;
            /// <summary>
            /// _criteria
            /// </summary>
        private PagedCriteria _criteria;
            /// <summary>
            /// _pendientesTabLabel
            /// </summary>
        private string _pendientesTabLabel;
            /// <summary>
            /// _aprobadasTabLabel
            /// </summary>
        private string _aprobadasTabLabel;
            /// <summary>
            /// _denegadasTabLabel
            /// </summary>
        private string _denegadasTabLabel;
            /// <summary>
            /// _eliminadasTabLabel
            /// </summary>
        private string _eliminadasTabLabel;
            /// <summary>
            /// _todasTabLabel
            /// </summary>
        private string _todasTabLabel;
            /// <summary>
            /// _labelSinAnotaciones
            /// </summary>
        private string _labelSinAnotaciones;
            /// <summary>
            /// _searchPlaceHolder
            /// </summary>
        private string _searchPlaceHolder;
            /// <summary>
            /// _sinAnotaciones
            /// </summary>
        private bool _sinAnotaciones;
            /// <summary>
            /// _isActivePendientes
            /// </summary>
        private bool _isActivePendientes;
            /// <summary>
            /// _isActiveAprobadas
            /// </summary>
        private bool _isActiveAprobadas;
            /// <summary>
            /// _isActiveDenegadas
            /// </summary>
        private bool _isActiveDenegadas;
            /// <summary>
            /// _isActiveEliminadas
            /// </summary>
        private bool _isActiveEliminadas;
            /// <summary>
            /// _isActiveTodas
            /// </summary>
        private bool _isActiveTodas;
            /// <summary>
            /// _updatingList
            /// </summary>
        private bool _updatingList;
            /// <summary>
            /// _searchText
            /// </summary>
        private string _searchText;
            /// <summary>
            /// _thereAreMoreItems
            /// </summary>
        protected bool _thereAreMoreItems;
            /// <summary>
            /// _skipRefreshData
            /// </summary>
        protected bool _skipRefreshData;
        private BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> _annotations;
        private BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> _annotationsPendientes;
        private BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> _annotationsAprobadas;
        private BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> _annotationsDenegadas;
        private BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> _annotationsEliminadas;
        private bool masive;
        private int total;
        #endregion

        #region Methods Stracts
            /// <summary>
            /// Get the annotations Data
            /// </summary>
        protected abstract Task<T> GetListData(eAnnotationStateFilter stateToShow, string searchText);
        #endregion

        #region Wrapped Bound Property
            /// <summary>
            /// Gets a value indicating whether [sin anotaciones].
            /// </summary>
            /// <value>
            /// <c>true</c> if [sin anotaciones]; otherwise, <c>false</c>.
            /// </value>
        public bool SinAnotaciones
        {
            get => _sinAnotaciones;
            private set => SetProperty(ref _sinAnotaciones, value);
        }

            /// <summary>
            /// Gets or sets the label sin anotaciones.
            /// </summary>
            /// <value>
            /// The label sin anotaciones.
            /// </value>
        public string LabelSinAnotaciones
        {
            get => _labelSinAnotaciones;
            set => SetProperty(ref _labelSinAnotaciones, value);
        }

            /// <summary>
            /// Gets or sets the pendientes tab label.
            /// </summary>
            /// <value>
            /// The pendientes tab label.
            /// </value>
        public string PendientesTabLabel
        {
            get => _pendientesTabLabel;
            set => SetProperty(ref _pendientesTabLabel, value);
        }

            /// <summary>
            /// Gets or sets the aprobadas tab label.
            /// </summary>
            /// <value>
            /// The aprobadas tab label.
            /// </value>
        public string AprobadasTabLabel
        {
            get => _aprobadasTabLabel;
            set => SetProperty(ref _aprobadasTabLabel, value);
        }

            /// <summary>
            /// Gets or sets the denegadas tab label.
            /// </summary>
            /// <value>
            /// The denegadas tab label.
            /// </value>
        public string DenegadasTabLabel
        {
            get => _denegadasTabLabel;
            set => SetProperty(ref _denegadasTabLabel, value);
        }

            /// <summary>
            /// Gets or sets the eliminadas tab label.
            /// </summary>
            /// <value>
            /// The eliminadas tab label.
            /// </value>
        public string EliminadasTabLabel
        {
            get => _eliminadasTabLabel;
            set => SetProperty(ref _eliminadasTabLabel, value);
        }

            /// <summary>
            /// Gets or sets the todas tab label.
            /// </summary>
            /// <value>
            /// The todas tab label.
            /// </value>
        public string TodasTabLabel
        {
            get => _todasTabLabel;
            set => SetProperty(ref _todasTabLabel, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is active pendientes.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is active pendientes; otherwise, <c>false</c>.
            /// </value>
        public bool IsActivePendientes
        {
            get => _isActivePendientes;
            set => SetProperty(ref _isActivePendientes, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is active aprobadas.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is active aprobadas; otherwise, <c>false</c>.
            /// </value>
        public bool IsActiveAprobadas
        {
            get => _isActiveAprobadas;
            set => SetProperty(ref _isActiveAprobadas, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is active denegadas.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is active denegadas; otherwise, <c>false</c>.
            /// </value>
        public bool IsActiveDenegadas
        {
            get => _isActiveDenegadas;
            set => SetProperty(ref _isActiveDenegadas, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is active eliminadas.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is active eliminadas; otherwise, <c>false</c>.
            /// </value>
        public bool IsActiveEliminadas
        {
            get => _isActiveEliminadas;
            set => SetProperty(ref _isActiveEliminadas, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether this instance is active todas.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is active todas; otherwise, <c>false</c>.
            /// </value>
        public bool IsActiveTodas
        {
            get => _isActiveTodas;
            set => SetProperty(ref _isActiveTodas, value);
        }

            /// <summary>
            /// Gets or sets a value indicating whether [updating list].
            /// </summary>
            /// <value>
            /// <c>true</c> if [updating list]; otherwise, <c>false</c>.
            /// </value>
        public bool UpdatingList
        {
            get => _updatingList;
            set => SetProperty(ref _updatingList, value);
        }

            /// <summary>
            /// Gets or sets the total.
            /// </summary>
            /// <value>
            /// The total.
            /// </value>
        public int Total
        {
            get => total;
            set => SetProperty(ref total, value);
        }

            /// <summary>
            /// Gets or sets the selected item.
            /// </summary>
            /// <value>
            /// The selected item.
            /// </value>
        public TempoMobile.Models.Anotaciones.ValidationCellModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // A non-null selection opens the annotation at once. NavigateToSelectedAnnotation
                // sets SelectedItem back to null, and that null passes through here without
                // navigating.
                if(value != null && SelectedAnnotatonCommand.CanExecute(null))
                    SelectedAnnotatonCommand.Execute(value);
            }
        }

            /// <summary>
            /// Gets or sets a value indicating whether this <see cref="BaseValidationsPageVM{T}"/> is masive.
            /// </summary>
            /// <value>
            ///   <c>true</c> if masive; otherwise, <c>false</c>.
            /// </value>
        public bool Massive
        {
            get => masive;
            set => SetProperty(ref masive, value);
        }

            /// <summary>
            /// Gets a value indicating whether this instance is validation.
            /// </summary>
            /// <value>
            /// <c>true</c> if this instance is validation; otherwise, <c>false</c>.
            /// </value>
        protected virtual bool IsValidation => false;

            /// <summary>
            /// Gets or sets the criteria.
            /// </summary>
            /// <value>
            /// The criteria.
            /// </value>
        public PagedCriteria Criteria
        {
            get => _criteria;
            set => SetProperty(ref _criteria, value);
        }

            /// <summary>
            /// Gets or sets the search place holder.
            /// </summary>
            /// <value>
            /// The search place holder.
            /// </value>
        public string SearchPlaceHolder
        {
            get => _searchPlaceHolder;
            set => SetProperty(ref _searchPlaceHolder, value);
        }

            /// <summary>
            /// Gets or sets the search text.
            /// </summary>
            /// <value>
            /// The search text.
            /// </value>
        public string SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }
        #endregion

        #region Commands
            /// <summary>
            /// Gets the search command.
            /// </summary>
            /// <value>
            /// The search command.
            /// </value>
        public Command SearchCommand
        {
            get
            {
                return searchCommand ?? (searchCommand = new Command<string>(async (text) =>
                      {
                          // Searches made during a load are dropped, and SearchText keeps its
                          // previous value.
                          if (UpdatingList) return;
                          SearchText = text;
                          await SearchAsync();
                      }));
            }
        }

            /// <summary>
            /// Gets the selected annotaton command.
            /// </summary>
            /// <value>
            /// The selected annotaton command.
            /// </value>
        public Command SelectedAnnotatonCommand =>
            selectedAnnotatonCommand ?? (selectedAnnotatonCommand = new Command(async (anot) => await
                  NavigateToSelectedAnnotation((TempoMobile.Models.Anotaciones.ValidationCellModel)anot)));

            /// <summary>
            /// Gets the load more annotations command.
            /// </summary>
            /// <value>
            /// The load more annotations command.
            /// </value>
        public Command LoadMoreAnnotationsCommand => loadMoreAnnotationsCommand ?? (loadMoreAnnotationsCommand =
                                                          new Command(async anot => await
                                                                LoadMoreAnnotationsAsync()));

            /// <summary>
            /// Gets the current page changed command.
            /// </summary>
            /// <value>
            /// The current page changed command.
            /// </value>
        public Command CurrentPageChangedCommand => currentPageChangedCommand ?? (currentPageChangedCommand =
                                                        new Command<int>(async tabbedpage =>
                                                        {
                                                            ActionsOnChangeTabPage(tabbedpage);
                                                            await CargarItems(tabbedpage, true);
                                                        }));
        #endregion

        #region BulkObservableCollection
            /// <summary>
            /// Gets the annotations.
            /// </summary>
            /// <value>
            /// The annotations.
            /// </value>
        public BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> Annotations =>
            _annotations ?? (_annotations = new BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>());

            /// <summary>
            /// Gets the annotations pendientes.
            /// </summary>
            /// <value>
            /// The annotations pendientes.
            /// </value>
        public BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>
            AnnotationsPendientes =>
            _annotationsPendientes ?? (_annotationsPendientes =
                new BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>());

            /// <summary>
            /// Gets the annotations aprobadas.
            /// </summary>
            /// <value>
            /// The annotations aprobadas.
            /// </value>
        public BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> AnnotationsAprobadas =>
            _annotationsAprobadas ??
            (_annotationsAprobadas = new BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>());

            /// <summary>
            /// Gets the annotations denegadas.
            /// </summary>
            /// <value>
            /// The annotations denegadas.
            /// </value>
        public BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> AnnotationsDenegadas =>
            _annotationsDenegadas ??
            (_annotationsDenegadas = new BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>());

            /// <summary>
            /// Gets the annotations eliminadas.
            /// </summary>
            /// <value>
            /// The annotations eliminadas.
            /// </value>
        public BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel> AnnotationsEliminadas =>
            _annotationsEliminadas ?? (_annotationsEliminadas =
                new BulkObservableCollection<TempoMobile.Models.Anotaciones.ValidationCellModel>());
        #endregion

        /// <summary>
        /// The current tab page
        /// </summary>
        protected int _currentTabPage = 1;

            /// <summary>
            /// Initializes a new instance of the <see cref="BaseValidationsPageVM{T}" /> class.
            /// </summary>
        public BaseValidationsPageVM()
        {
            // Services come from the Autofac container, so Bootstrapper.Container must be built
            // before any of these view models is created.
            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            // This virtual call runs a subclass override before the subclass constructor body has
            // run.
            EstablecerTextosDeLaPantalla();
            _thereAreMoreItems = true;
            // Pages are 1-based with 40 rows each. Total stays at 0 until the first response
            // arrives.
            Criteria = new PagedCriteria()
            {
                IsAscending = true,
                Page = 1,
                PageCount = 40,
                SortFieldName = string.Empty,
                Total = 0
            };
        }

        #region Methods Lifecycle Page
            /// <summary>
            /// Callable async method automatically called when the view model's view is appearing
            /// </summary>
        public override async Task OnAppearingAsync()
        {
            // When returning from a detail page, both the base appearing logic and the reload are
            // skipped once.
            if (!_skipRefreshData)
            {
                await base.OnAppearingAsync();
                await CargarItems(_currentTabPage, true);
            }
            else
                _skipRefreshData = false;
            // Subscribed on every appearance and removed on every disappearance, so only one
            // DeleteAnnotation handler is active while the page is shown.
            SubscribeToMessages();
        }

            /// <summary>
            /// Callable async method automatically called when the view model's view is disappearing
            /// </summary>
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            UnsubscribeToMessages();
        }

            /// <summary>
            /// Callable async method automatically called when the view model's view resume of hide mode
            /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            // Re-reads every screen text from TMSettings.Textos when the app resumes, so labels
            // reflect the current settings.
            EstablecerTextosDeLaPantalla();
            await Task.CompletedTask;
        }

            /// <summary>
            /// Actions to exec ones the tab page change
            /// </summary>
            /// <param name="tabbedpage"></param>
        protected virtual void ActionsOnChangeTabPage(int tabbedpage)
        {
            // Resets paging before CurrentPageChangedCommand loads the new tab: Page back to 1,
            // Total to 0 and more items allowed again.
            _thereAreMoreItems = true;
            ClearActiveLists();
            // Same index-to-tab mapping as CargarItems. Setting the flag here lets the tab switch
            // before its data arrives.
            switch (tabbedpage)
            {
                case 0:
                    IsActiveTodas = true;
                    break;
                case 1:
                    IsActivePendientes = true;
                    break;
                case 2:
                    IsActiveAprobadas = true;
                    break;
                case 3:
                    IsActiveDenegadas = true;
                    break;
                case 4:
                    IsActiveEliminadas = true;
                    break;
            }
            if (Criteria != null)
            {
                Criteria.Page = 1;
                Total = 0;
            }
        }

            /// <summary>
            /// Subscribe all messages
            /// </summary>
        private void SubscribeToMessages()
        {
            MessagingCenter.Subscribe<TempoMobile.Models.Anotaciones.ValidationCellModel>(this, "DeleteAnnotation",
                async (annotation) => await DeleteAsync(annotation));
        }

            /// <summary>
            /// Unsuscripe all the messages
            /// </summary>
        private void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<TempoMobile.Models.Anotaciones.ValidationCellModel>(this, "DeleteAnnotation");
        }

            /// <summary>
            /// Establecers the textos de la pantalla.
            /// </summary>
        protected virtual void EstablecerTextosDeLaPantalla()
        {
            // Subclasses override this to set their own title and labels. It runs from the
            // constructor and again on resume.
            Title = TMSettings.Textos.MIS_VALIDACIONES;
            PendientesTabLabel = TMSettings.Textos.PENDIENTES;
            AprobadasTabLabel = TMSettings.Textos.APROBADAS;
            DenegadasTabLabel = TMSettings.Textos.DENEGADAS;
            EliminadasTabLabel = TMSettings.Textos.ELIMINADAS;
            TodasTabLabel = TMSettings.Textos.TODAS;
            LabelSinAnotaciones = TMSettings.Textos.SIN_SOLICITUDES_FILTRO;
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
        }

            /// <summary>
            /// Clears the active lists.
            /// </summary>
        private void ClearActiveLists()
        {
            IsActivePendientes = false;
            IsActiveAprobadas = false;
            IsActiveDenegadas = false;
            IsActiveEliminadas = false;
            IsActiveTodas = false;
            // All five lists are cleared, not only the current one, so only the tab being loaded
            // ever holds rows.
            AnnotationsPendientes.ClearAll();
            AnnotationsAprobadas.ClearAll();
            AnnotationsDenegadas.ClearAll();
            AnnotationsEliminadas.ClearAll();
            Annotations.ClearAll();
        }

            /// <summary>
            /// Cargars the lists.
            /// </summary>
            /// <param name="tabedpage">The tabedpage.</param>
            /// <param name="deletePreviousData">if set to <c>true</c> [delete previous data].</param>
        protected async Task CargarItems(int tabedpage, bool deletePreviousData = false)
        {
            UpdatingList = true;
            // Clearing also resets every IsActive flag. A flag is set again only when the load
            // succeeds, so after a failure no tab is flagged active.
            if (deletePreviousData)
            {
                ClearActiveLists();
            }

            using (UserDialogs.Instance.Loading(TMSettings.Textos.CARGANDO_DATOS))
            {
                // Stored before the request so that load-more and delete handling target the tab
                // being loaded.
                _currentTabPage = tabedpage;
                // Obtenemos el eAnnotationStateFilter que se corresponde con la posición del tabPage que se quiere mostrar
                var stateToShow = EnumExtensions.ToEnumList<eAnnotationStateFilter>().Where(state =>
                    state.GetAttribute<TabPositionAnnotationStateFilterAttribute>().Position == _currentTabPage)
                    .FirstOrDefault();

                // stateToShow is the enum value whose TabPositionAnnotationStateFilter position
                // equals the tab index. If none matches, FirstOrDefault yields the enum's default
                // value.
                var response = await WebClientCaller.ExecuteAction(() => GetListData(stateToShow, SearchText)); 

                // Only a successful response with a non-null annotation list touches the lists. An
                // empty list still counts and sets SinAnotaciones to true.
                if (response.Success && response.Result != null && response.Result.Annotations != null)
                {
                    IEnumerable<IAnotacion> annotations = response.Result.Annotations;
                    var mappedAnnotations =
                        Mapper.Map<IEnumerable<TempoMobile.Models.Anotaciones.ValidationCellModel>>(
                            annotations);

                    // In massive mode, only rows pending validation show the massive-mode control.
                    // In both branches the pending state is set only when a subclass reports
                    // IsValidation.
                    if (Massive)
                    {
                        mappedAnnotations.ForEach(anot =>
                        {
                            anot.MassiveModeVisible = Massive == true && anot.PendienteValidar;
                            if (IsValidation)
                                anot.SetEstadoPendiente(anot._estado);
                        });

                    }
                    else if (IsValidation) //validaciones no masivo
                    {
                        mappedAnnotations.ForEach(anot =>
                        {
                            anot.SetEstadoPendiente(anot._estado);
                        });
                    }

                    // Bound collections and flags are changed on the main thread because the view
                    // observes them.
                    ThreadHelper.RunOnMainThread(() =>
                    {
                        // Tab indices are 0 Todas, 1 Pendientes, 2 Aprobadas, 3 Denegadas and 4
                        // Eliminadas. Any other index fills no list but still takes the paging
                        // values below.
                        switch (_currentTabPage)
                        {
                            case 0:
                                IsActiveTodas = true;
                                // AddRange appends, so a load-more call without deletePreviousData
                                // adds the new page after the rows already shown.
                                Annotations.AddRange(mappedAnnotations.ToList());
                                SinAnotaciones = Annotations == null || !Annotations.Any();
                                break;
                            case 1:
                                IsActivePendientes = true;
                                AnnotationsPendientes.AddRange(mappedAnnotations.ToList());
                                SinAnotaciones = AnnotationsPendientes == null ||
                                                 !AnnotationsPendientes.Any();
                                break;
                            case 2:
                                IsActiveAprobadas = true;
                                AnnotationsAprobadas.AddRange(mappedAnnotations.ToList());
                                SinAnotaciones = AnnotationsAprobadas == null ||
                                                 !AnnotationsAprobadas.Any();
                                break;
                            case 3:
                                IsActiveDenegadas = true;
                                AnnotationsDenegadas.AddRange(mappedAnnotations.ToList());
                                SinAnotaciones = AnnotationsDenegadas == null ||
                                                 !AnnotationsDenegadas.Any();
                                break;
                            case 4:
                                IsActiveEliminadas = true;
                                AnnotationsEliminadas.AddRange(mappedAnnotations.ToList());
                                SinAnotaciones = AnnotationsEliminadas == null ||
                                                 !AnnotationsEliminadas.Any();
                                break;
                        }

                        // Criteria is replaced by the server's paging state, so the page asked for
                        // by the next load-more request comes from this response. This method
                        // never advances Page itself.
                        Criteria = response.Result.PagedCriteria;
                        Total = response.Result.PagedCriteria.Total;
                        // Paging stops once a page comes back empty. A non-empty last page still
                        // allows one more request, which then returns nothing and clears the flag.
                        _thereAreMoreItems = annotations != null && annotations.Any();
                    });
                    
                }
                else if (response.WebApiException != null) // mostrar mesajes de errores
                {
                    // Every web API error is reported, unauthorized ones included, but
                    // unauthorized ones get no alert.
                    CrashReport.Instance.Send(response.WebApiException);
                    if (!response.WebApiException.IsUnauthorized) 
                    {
                        // The server's error message is preferred and the exception message is the
                        // fallback. A null result becomes an empty string in the alert.
                        var mensaje = string.IsNullOrEmpty(response.WebApiException.Error?.message)
                            ? response.WebApiException.Message
                            : response.WebApiException.Error?.message;
                        var alertConfig = new AlertConfig
                        {
                            Message = mensaje ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        ShowAlert(alertConfig);
                    }
                }
                else if (response.NoConnectivity)
                {
                    var alertConfig = new AlertConfig
                    {
                        Message = response.NoServerConnectivity
                            ? TMSettings.Textos.SIN_CONEXION_SERVIDOR
                            : TMSettings.Textos.SIN_CONEXION_INTERNET,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
                else //desconocido
                {
                    // Any failure that is neither an API error nor a connectivity loss is shown as
                    // a server connection error.
                    var alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
            }

            // Cleared only after the whole load. SearchCommand checks this flag to ignore searches
            // while a load is running.
            UpdatingList = false;
        }

            /// <summary>
            /// Searchs the asynchronous.
            /// </summary>
        protected async Task SearchAsync()
        {
            // A search restarts paging at page 1 with Total at 0, clears all lists, then reloads
            // the current tab using SearchText. Criteria must not be null here.
            _thereAreMoreItems = true;
            Criteria.Page = 1;
            Total = 0;
            await CargarItems(_currentTabPage, true);
        }

            /// <summary>
            /// Loads the more annotations asynchronous.
            /// </summary>
        private async Task LoadMoreAnnotationsAsync()
        {
            // paginación, al final del scroll cargamos mas datos
            if (_thereAreMoreItems)
                await CargarItems(_currentTabPage);
        }

            /// <summary>
            /// Navigations to selected annotation.
            /// </summary>
            /// <param name="anot">The anot.</param>
        protected virtual async Task NavigateToSelectedAnnotation(TempoMobile.Models.Anotaciones.ValidationCellModel anot)
        {
            if (anot == null) return;
            // Set before navigating so that coming back does not reload and clear the lists, which
            // keeps rows changed through DeletedAnnotation. OnAppearingAsync resets it after
            // skipping once.
            _skipRefreshData = true;

            // Movimiento annotations open a different page that exposes no DeletedAnnotation
            // event, so this list is not updated from there.
            if (anot.Type == eTipoAnotacion.Movimiento)
            {
                await Navigator.PushAsync<MarcajesEdicionConsultaValidacionesViewModel>(vm =>
                {
                    vm.InitParameters(anot.Id, anot.InitialDate, anot.UsuarioId);
                });
            }
            else
            {
                await Navigator.PushAsync<MyValidationsDetailPageVM>(async vm =>
                {
                    // Initialization is awaited before the DeletedAnnotation handler is attached.
                    // The year passed is the year of InitialDate.
                    await vm.InitAsync(anot.Id, anot.Type, (eAplicacion)anot.Aplicacion, anot.InitialDate.Year);
                    vm.DeletedAnnotation += (sender, e) =>
                    {
                       TempoMobile.Models.Anotaciones.ValidationCellModel cell = null;
                       var i = this._currentTabPage;
                       // Acts on whichever tab is current when the detail page raises the event,
                       // and finds the row by Id, not by reference.
                       switch(i) {
                        case 0:
                            cell = this.Annotations.FirstOrDefault(an => an.Id == anot.Id);
                            // On the Todas and Pendientes tabs, a pending-deletion state keeps the
                            // row and only updates its state. Any other state removes it.
                            if (e.Id == EstadoAnotacionETempo.PendienteEliminado.Id)
                            {
                                if (cell != null)
                                    cell.SetEstadoPendiente(e.Id);
                            }
                            else
                            {
                                this.Annotations.Remove(cell);
                            }
                            break;
                        case 1:
                            cell = this.AnnotationsPendientes.FirstOrDefault(an => an.Id == anot.Id);
                            if (e.Id == EstadoAnotacionETempo.PendienteEliminado.Id)
                            {
                                if (cell != null) 
                                    cell.SetEstadoPendiente(e.Id);
                            }
                            else
                            {
                                this.AnnotationsPendientes.Remove(cell);
                            }
                            break;
                        // The remaining tabs always drop the row, whatever state the detail page
                        // reports.
                        case 2:
                            cell = this.AnnotationsAprobadas.FirstOrDefault(an => an.Id == anot.Id);
                            this.AnnotationsAprobadas.Remove(cell);
                            break;
                        case 3:
                            cell = this.AnnotationsDenegadas.FirstOrDefault(an => an.Id == anot.Id);
                            this.AnnotationsDenegadas.Remove(cell);
                            break;
                        case 4:
                            cell = this.AnnotationsEliminadas.FirstOrDefault(an => an.Id == anot.Id);
                            this.AnnotationsEliminadas.Remove(cell);
                            break;
                    }
                   };
                });
            }
            // Clearing the selection lets the same row be selected again. It runs after the push
            // has completed.
            SelectedItem = null;
        }

            /// <summary>
            /// Deletes the asynchronous.
            /// </summary>
            /// <param name="annotation">The annotation.</param>
        private async Task DeleteAsync(TempoMobile.Models.Anotaciones.ValidationCellModel annotation)
        {
            // Reached through the DeleteAnnotation message. Nothing is sent unless the user
            // confirms.
            var delete = await UserDialogs.Instance.ConfirmAsync(TMSettings.Textos.CONFIRMAR_ELIMINAR,
                TMSettings.Textos.ELIMINAR, TMSettings.Textos.SI, TMSettings.Textos.NO);
            if (delete)
            {
                WebClientResult<DeleteAnnotationResponse> result = null;
                using (
                    UserDialogs.Instance.Loading(TMSettings.Textos.ELIMINANDO_ANOTACION,
                        null, null, true))
                {
                    // The loading dialog closes before the list is updated or any alert is shown.
                    result = await WebClientCaller.ExecuteAction(() =>
                        _annotationsService.DeleteAnotacion(TMSettings.UsuarioSettings.ID, annotation.Id,
                            annotation.Type, (eAplicacion)annotation.Aplicacion));
                }

                // The service returns the resulting state. PendienteEliminado keeps the row on
                // Todas and Pendientes with that state, and any other state removes it.
                if (result != null && result.Success && result.Result != null) // mostrar y actualizar lista
                {
                    var estado = result.Result.Estado;
                    switch (_currentTabPage)
                    {
                        case 0:
                            if (estado == EstadoAnotacionETempo.PendienteEliminado.Id)
                            {
                                annotation?.SetEstadoPendiente(estado);
                            }
                            else
                            {
                                // Removal is by reference, so the DeleteAnnotation message must
                                // carry the same instance the list holds.
                                Annotations.Remove(annotation);
                                SinAnotaciones = Annotations == null || !Annotations.Any();
                            }
                                
                            break;
                        case 1:
                            if (estado == EstadoAnotacionETempo.PendienteEliminado.Id)
                            {
                                annotation?.SetEstadoPendiente(estado);
                            }
                            else
                            {
                                AnnotationsPendientes.Remove(annotation);
                                SinAnotaciones = AnnotationsPendientes == null || !AnnotationsPendientes.Any();
                            }
                            break;
                        // On the other tabs the row is always removed, whatever state comes back.
                        case 2:
                            AnnotationsAprobadas.Remove(annotation);
                            SinAnotaciones = AnnotationsAprobadas == null || !AnnotationsAprobadas.Any();
                            break;
                        case 3:
                            AnnotationsDenegadas.Remove(annotation);
                            SinAnotaciones = AnnotationsDenegadas == null || !AnnotationsDenegadas.Any();
                            break;
                        case 4:
                            AnnotationsEliminadas.Remove(annotation);
                            SinAnotaciones = AnnotationsEliminadas == null || !AnnotationsEliminadas.Any();
                            break;
                    }
                }
                else if (result != null && result.WebApiException != null)
                {
                    // Unlike a failed load, an API error here is not sent to CrashReport.
                    // Unauthorized errors still show no alert.
                    if (!result.WebApiException.IsUnauthorized)
                    {
                        var mensaje = string.IsNullOrEmpty(result.WebApiException.Error?.message)
                            ? result.WebApiException.Message
                            : result.WebApiException.Error?.message;
                        var alertConfig = new AlertConfig
                        {
                            Message = mensaje ?? string.Empty,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR
                        };
                        ShowAlert(alertConfig);
                    }
                }
                else if (result.NoConnectivity)
                {
                    var alertConfig = new AlertConfig
                    {
                        Message = result.NoServerConnectivity
                            ? TMSettings.Textos.SIN_CONEXION_SERVIDOR
                            : TMSettings.Textos.SIN_CONEXION_INTERNET,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
                else //desconocido
                {
                    // Unlike CargarItems, an unclassified failure here is reported as a cancelled
                    // operation.
                    var alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.OPERACION_CANCELADA,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(alertConfig);
                }
            }
        }
        #endregion
    }
}
