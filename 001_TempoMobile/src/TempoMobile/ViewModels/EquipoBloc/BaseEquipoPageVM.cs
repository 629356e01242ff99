/*
 * Shows a paged, searchable list of people in three tabs (all, present, absent) and leaves the
 * actual server request to subclasses through GetResponse. Tab changes, searches, load-more and
 * the page lifecycle all lead into CargarItems, which calls GetItems for one batch, then replaces
 * or appends to that tab's collection, then fetches photos with GetImages. GetItems stores the
 * paging criteria and total that the server returns, and the next request sends them back. The
 * reset paths set Criteria.Page to 1 first. _thereAreMoreItems controls whether load-more runs,
 * and _skipRefreshData lets a subclass skip one reload when the page reappears.
 */
using Autofac;
using AutoMapper;
using FenveRix.Bootstrapping;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Enumerations;
using TempoMobile.Models.Equipo;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using FenveRix.Helpers;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Net;

namespace TempoMobile.ViewModels.EquipoBloc
{
    public abstract class BaseEquipoPageVM<T> : TMBaseViewModel
        where T : class, IPersona
    {
        /// <summary>
        /// Sorts each fetched batch separately, so batches appended by load-more are not sorted
        /// together with the earlier ones.
        /// </summary>
        private readonly PersonComparer _personComparer = new PersonComparer();

        #region Campos

        private T _selectedItem;
        private T _initialSelectedItem;

        private ObservableCollection<T> _allPersons;
        private ObservableCollection<T> _presentPersons;
        private ObservableCollection<T> _absentPersons;

        private Boolean _isActiveAllPersons;
        private Boolean _isActivePresentPersons;
        private Boolean _isActiveAbsentPersons;

        private int total;

        private String _searchPlaceHolder;
        private String _searchText;
        private String _allPersonsTabLabel;
        private String _presentPersonsTabLabel;
        private String _absentPersonsTabLabel;

        private bool _sinPersonas;
        private string _labelSinPersonas;

        /// <summary>
        /// Paging and sort request sent with every fetch. After a successful fetch it is replaced
        /// by the criteria object the server returned.
        /// </summary>
        private PagedCriteria _criteria;
        /// <summary>
        /// Index of the tab loaded last: 0 all, 1 present, 2 absent. Load-more, appearing and
        /// resume reuse it.
        /// </summary>
        private int _currentTabPage;
        private bool _updatingList;

        /// <summary>
        /// Search text of the last search-triggered reload. It starts null, while subclasses set
        /// SearchText to an empty string, so the first search command reloads even with an empty
        /// box.
        /// </summary>
        private string _oldSearchValue;
        /// <summary>
        /// Cleared when a fetch returns no items, and a failed fetch returns an empty list. The
        /// tab-change and search paths set it again.
        /// </summary>
        private bool _thereAreMoreItems;

        protected IEquipoBlocService _equipoService;
        protected IImageHelper _imageHelper;
        protected IWebClientCaller _webClientCaller;

        /// <summary>
        /// Subclasses set this just before they open a detail page. The next OnAppearingAsync
        /// clears it instead of reloading, so coming back leaves the list as it was.
        /// </summary>
        protected bool _skipRefreshData;

        #endregion

        #region Propiedades

        /// <summary>
        /// Raised from the SelectedItem setter. Subclasses attach their navigation handler only
        /// while the page is visible.
        /// </summary>
        public event ItemSelectedEventHandler OnSelectedItem;

        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                // The event fires on every set, including the null set by ResetCommand, whatever
                // SetProperty does. The handlers shown ignore null.
                SetProperty(ref _selectedItem, value);
                if (OnSelectedItem != null)
                    OnSelectedItem(this, value);
            }
        }

        public String SearchPlaceHolder
        {
            get => _searchPlaceHolder;
            set => SetProperty(ref _searchPlaceHolder, value);
        }

        public String SearchText
        {
            get => _searchText;
            set => SetProperty(ref _searchText, value);
        }

        public String AllPersonsTabLabel
        {
            get => _allPersonsTabLabel;
            set => SetProperty(ref _allPersonsTabLabel, value);
        }

        public String PresentPersonsTabLabel
        {
            get => _presentPersonsTabLabel;
            set => SetProperty(ref _presentPersonsTabLabel, value);
        }

        public String AbsentPersonsTabLabel
        {
            get => _absentPersonsTabLabel;
            set => SetProperty(ref _absentPersonsTabLabel, value);
        }

        public string LabelSinPersonas
        {
            get => _labelSinPersonas;
            set => SetProperty(ref _labelSinPersonas, value);
        }

        public ObservableCollection<T> AllPersons
        {
            // Created on first read, so bindings and CargarItems always get a collection to clear
            // or append to. The other two collections work the same way.
            get => _allPersons ?? (_allPersons = new ObservableCollection<T>());
            set => SetProperty(ref _allPersons, value);
        }

        public ObservableCollection<T> PresentPersons
        {
            get => _presentPersons ?? (_presentPersons = new ObservableCollection<T>());
            set => SetProperty(ref _presentPersons, value);
        }

        public ObservableCollection<T> AbsentPersons
        {
            get => _absentPersons ?? (_absentPersons = new ObservableCollection<T>());
            set => SetProperty(ref _absentPersons, value);
        }

        public ICommand ResetCommand { get; private set; }
        public ICommand ServerSearchCommand { get; private set; }
        public ICommand CurrentPageChangedCommand { get; private set; }
        public ICommand LoadMorePersonasCommand { get; set; }

        public bool SinPersonas
        {
            get => _sinPersonas;
            private set => SetProperty(ref _sinPersonas, value);
        }

        /// <summary>
        /// GetItems copies this onto the IsEquipo flag of every fetched person.
        /// </summary>
        protected abstract bool IsEquipoPage { get; }

        protected PagedCriteria Criteria
        {
            get => _criteria;
            set => SetProperty(ref _criteria, value);
        }

        public bool UpdatingList
        {
            get => _updatingList;
            set => SetProperty(ref _updatingList, value);
        }

        public Boolean IsActiveAllPersons
        {
            get { return _isActiveAllPersons; }
            set { SetProperty(ref _isActiveAllPersons, value); }
        }

        public Boolean IsActivePresentPersons
        {
            get { return _isActivePresentPersons; }
            set { SetProperty(ref _isActivePresentPersons, value); }
        }

        public Boolean IsActiveAbsentPersons
        {
            get { return _isActiveAbsentPersons; }
            set { SetProperty(ref _isActiveAbsentPersons, value); }
        }

        public int Total
        {
            get { return total; }
            set { SetProperty(ref total, value); }
        }

        #endregion

        #region Constructores

        protected BaseEquipoPageVM()
            : this(requestBaseDataToServerOnNavigation: true, requestBaseDataToServerOnResume: true)
        { }


        protected BaseEquipoPageVM(bool requestBaseDataToServerOnNavigation)
            : this(requestBaseDataToServerOnNavigation: requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume: true)
        { }


        /// <summary>
        /// Both flags go to the base. The two shorter constructors pass true for any flag they do
        /// not take.
        /// </summary>
        protected BaseEquipoPageVM(bool requestBaseDataToServerOnNavigation, bool requestBaseDataToServerOnResume)
            : base(null, requestBaseDataToServerOnNavigation: requestBaseDataToServerOnNavigation, requestBaseDataToServerOnResume: requestBaseDataToServerOnResume)
        {
            // Services are resolved from the global container, so it must be built before any of
            // these view models is created.
            _equipoService = Bootstrapper.Container.Resolve<IEquipoBlocService>();
            _thereAreMoreItems = true;
            _imageHelper =  Bootstrapper.Container.Resolve<IImageHelper>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();


            ResetCommand = new Command(ResetSelected);
            // Goes through ServerSearch, which reloads only when SearchText has changed since the
            // last search.
            ServerSearchCommand = new Command<string>(async (text) => await ServerSearch(text));
            // A tab switch starts over: load-more is allowed again, the page goes back to 1, Total
            // goes to 0, and the new tab's collection is replaced, not appended.
            CurrentPageChangedCommand = new Command<int>(async (tabbedpage) =>
            {
                _thereAreMoreItems = true;
                if(Criteria != null)
                {
                    Criteria.Page = 1;
                    Total = 0;
                }
                await CargarItems(tabbedpage, true);
            });

            // First request asks for page 1 with 40 people, ascending by Apellidos. Each
            // successful response later replaces the whole object.
            Criteria = new PagedCriteria
            {
                IsAscending = true,
                Page = 1,
                PageCount = 40,
                SortFieldName = "Apellidos",
                Total = 0
            };

            LoadMorePersonasCommand = new Command(async () => { await LoadMorePersonas(); });
        }

        #endregion

        #region Metodos Ciclo de Vida

        /// <summary>
        /// A normal appearance runs the base logic and then reloads the current tab, replacing its
        /// collection. After a detail page the flag makes this one appearance skip both.
        /// </summary>
        public override async Task OnAppearingAsync()
        {
            if (!_skipRefreshData)
            {
                await base.OnAppearingAsync();
                await CargarItems(_currentTabPage, true);
            }
            else
            {
                _skipRefreshData = false;
            }
        }

        /// <summary>
        /// On resume the current tab is reloaded and its list replaced. The subclasses shown
        /// override this without calling it.
        /// </summary>
        protected async override Task OnResumeActionsAsync()
        {
            await CargarItems(_currentTabPage, true);
        }

        #endregion

        #region Eventos

        public delegate void ItemSelectedEventHandler(object sender, T e);

        #endregion

        #region Metodos y funciones

        /// <summary>
        /// Fetches one batch for the given filter through the subclass's GetResponse, sending the
        /// user id, the filter cast to int, SearchText and Criteria. On success it updates Criteria
        /// and Total and maps the people with AutoMapper. Any failure shows at most one alert and
        /// returns an empty list.
        /// </summary>
        protected async virtual Task<List<T>> GetItems(eEstadoFiltroEquipo estado)
        {
            int usuarioConectado = UsuarioSettings.ID;


            var alllist = new List<T>();

            // ExecuteAction wraps the call. The code below checks the result for success, then an
            // API exception, then no connectivity, in that order.
            WebClientResult<ListaPersonasResponse> result = await _webClientCaller.ExecuteAction(() => GetResponse(usuarioConectado, (int)estado, SearchText, Criteria));
            if (result.Success)
            {
                var personas = result.Result.Personas;
                // The next request, load-more included, sends these returned criteria back as they
                // are.
                Criteria = result.Result.PagedCriteria;
                Total = result.Result.PagedCriteria.Total;


                alllist = Mapper.Map<List<T>>(personas);
            }
            else if (result.WebApiException != null)
            {
                // Unauthorized responses get no alert here.
                if (!result.WebApiException.IsUnauthorized)
                {
                    // Uses the API's error message, or the exception's own Message when that one
                    // is null or empty.
                    String resultText = string.IsNullOrEmpty(result.WebApiException.Error?.message) ? result.WebApiException.Message : result.WebApiException.Error?.message;
                    var Config = new AlertConfig
                    {
                        Message = resultText ?? string.Empty,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    };
                    ShowAlert(Config);
                }
            }
            else if (result.NoConnectivity)
            {

                // Tells an unreachable server apart from having no internet at all.
                var Config = new AlertConfig
                {
                    Message = result.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR
                };
                ShowAlert(Config);
            }
            else
            {
                // Any other failure is reported as no server connection.
                var Config = new AlertConfig
                {
                    Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR
                };
                ShowAlert(Config);
            }



            // Sorts the batch with the person comparer and sets IsEquipo on each object in place.
            // A failed fetch reaches this line with an empty list.
            return alllist.OrderBy(x => x as IPersona, _personComparer).Select(per =>
            {
                per.IsEquipo = IsEquipoPage;
                return per;
            }).ToList();

        }

        /// <summary>
        /// Downloads photos one at a time, waiting for each request before starting the next, only
        /// for people with TieneFoto set. Everyone else, and anyone whose bytes come back null or
        /// empty, gets the user_blue resource image.
        /// </summary>
        protected virtual async Task GetImages(IList<T> personas)
        {
            int usuarioConectado = UsuarioSettings.ID;
            foreach (T person in personas)
            {
                if (person.TieneFoto)
                {
                    WebClientResult<byte[]> context = await _webClientCaller.ExecuteAction(() => _equipoService.GetImagenPersona(usuarioConectado, person.Id));

                    // A failed download shows an alert only for an API error that is neither 404
                    // nor unauthorized. In every failure case the code still goes on to set Stream
                    // and Image below.
                    if (!context.Success)
                        if (context.WebApiException != null)
                            if (context.WebApiException.HttpStatusCode != HttpStatusCode.NotFound)
                                if (!context.WebApiException.IsUnauthorized)
                                {
                                    var Config = new AlertConfig
                                    {
                                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                                        Title = TMSettings.Textos.ERROR,
                                        OkText = TMSettings.Textos.ACEPTAR
                                    };
                                    ShowAlert(Config);
                                }
                    person.Stream = context.Result;
                    person.Image = context.Result != null && context.Result.Length > 0 ? _imageHelper.ObtenerImageSource(context.Result) : ImageSource.FromResource("user_blue");
                }
                else
                {
                    person.Image = ImageSource.FromResource("user_blue");
                }
            }
        }

        /// <summary>
        /// Reloads the current tab from page 1 only when SearchText differs from the previous
        /// search. The text argument itself is not read, so running the same search twice reloads
        /// only once.
        /// </summary>
        private async Task ServerSearch(string text)
        {
            if (_oldSearchValue != SearchText)
            {
                _thereAreMoreItems = true;
                _oldSearchValue = SearchText;
                Criteria.Page = 1;
                Total = 0;
                await CargarItems(_currentTabPage, true);
            }
        }

        /// <summary>
        /// Clears all three tab flags, so only the tab loaded next is marked active.
        /// </summary>
        private void ClearActiveLists()
        {
            IsActiveAllPersons = false;
            IsActivePresentPersons = false;
            IsActiveAbsentPersons = false;
        }

        /// <summary>
        /// Appends the next batch to the current tab without clearing it. Does nothing once a fetch
        /// has returned no items.
        /// </summary>
        private async Task LoadMorePersonas()
        {
            if (_thereAreMoreItems)
                await CargarItems(_currentTabPage);
        }

        /// <summary>
        /// Loads one batch for tab 0, 1 or 2. With deletePreviousData the tab's collection is
        /// cleared after the fetch and just before the new batch is added. Otherwise the batch is
        /// appended.
        /// </summary>
        private async Task CargarItems(int tabedpage, bool deletePreviousData = false)
        {
            // UpdatingList is true only while the batch is fetched and added, not while photos
            // download.
            UpdatingList = true;

            if (deletePreviousData)
                ClearActiveLists();

            List<T> SelectedData = null;

            // The loading dialog stays up until the using block ends, so it covers the fetch but
            // not the photo downloads.
            using (UserDialogs.Instance.Loading(TMSettings.Textos.CARGANDO_DATOS))
            {
                // Stored before the fetch, so later load-more, appearing and resume calls target
                // this tab.
                _currentTabPage = tabedpage;
                switch (tabedpage)
                {
                    case 0:
                        SelectedData = await GetItems(eEstadoFiltroEquipo.Ambos);
                        IsActiveAllPersons = true;
                        if (deletePreviousData)
                            AllPersons.Clear();
                        foreach (var item in SelectedData)
                            AllPersons.Add(item);
                        // SinPersonas looks at the whole collection, so an empty later page leaves
                        // it false once earlier pages have filled the tab.
                        SinPersonas = AllPersons == null || !AllPersons.Any();
                        break;
                    case 1:
                        SelectedData = await GetItems(eEstadoFiltroEquipo.Presente);
                        IsActivePresentPersons = true;
                        if (deletePreviousData)
                            PresentPersons.Clear();
                        foreach (var item in SelectedData)
                            PresentPersons.Add(item);
                        SinPersonas = PresentPersons == null || !PresentPersons.Any();
                        break;
                    case 2:
                        SelectedData = await GetItems(eEstadoFiltroEquipo.Ausente);
                        IsActiveAbsentPersons = true;
                        if (deletePreviousData)
                            AbsentPersons.Clear();
                        foreach (var item in SelectedData)
                            AbsentPersons.Add(item);
                        SinPersonas = AbsentPersons == null || !AbsentPersons.Any();
                        break;
                    // Any other index fetches nothing and leaves SelectedData null.
                    default:
                        break;
                }

                // An empty or missing batch stops load-more until a tab change or a new search
                // sets the flag again.
                _thereAreMoreItems = SelectedData != null && SelectedData.Any();
            }

            UpdatingList = false;
            // Photos are fetched after the dialog closes and UpdatingList is false, so the list
            // can be used while the images arrive one by one.
            await GetImages(SelectedData);
        }
        #endregion

        #region Comandos

        /// <summary>
        /// Clears the selection. The setter still raises OnSelectedItem with null.
        /// </summary>
        private void ResetSelected()
        {
            SelectedItem = null;
        }

        #endregion

        /// <summary>
        /// Each subclass chooses the service call. estado is the eEstadoFiltroEquipo value cast to
        /// int.
        /// </summary>
        protected abstract Task<ListaPersonasResponse> GetResponse(int usuarioID, int estado, string textFilter, PagedCriteria criteria);
    }
}
