/*
 * Backs a screen that lists the people at one meeting point in two tabs: tab 0 holds pending
 * (unconfirmed) people and tab 1 holds confirmed ones, both fetched page by page from a web
 * service. CargarItems is the central loader. It calls GetItems to fetch and sort a page, appends
 * that page to the tab's collection, updates the counts in the title, and then calls GetImages to
 * fill in pictures. MarkAsConfirmed and MarkAsPending run when MessagingCenter messages arrive;
 * each moves a person between the two collections after a server call. Appearing, disappearing,
 * pause and resume events subscribe and unsubscribe handlers and start or stop a one-minute
 * refresh timer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using FenveRix.Bootstrapping;
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Helpers;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Models;
using TempoMobile.Models.PersonasPresentes;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Attributes;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Extensions;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using ListExtensions = FenveRix.Extensions.ListExtensions;
using System.Runtime.CompilerServices;
using PersonaPresente = TempoMobile.Models.PersonasPresentes.PersonaPresente;
using PuntoReunion = TempoMobile.Models.PersonasPresentes.PuntoReunion;
using PersonaPresenteDetalle = TempoMobile.Models.PersonasPresentes.PersonaPresenteDetalle;

namespace TempoMobile.ViewModels.PersonasPresentes
{
    public class PersonasPresentesPageVM : TMBaseViewModel
    {
        /// <summary>
        /// The same comparer sorts each fetched page in GetItems and places moved people with
        /// AddSorted, so both collections keep one consistent order.
        /// </summary>
        private readonly PersonaPresenteComparer _personaPresenteComparer = new PersonaPresenteComparer();
        private IPersonasPresentesService _personasPresentesService;
        private IEquipoBlocService _equipoService;
        private IMarcajesService _marcajesService;
        private IImageHelper _imageHelper;
        private IWebClientCaller _webClientCaller;
        /// <summary>
        /// Set before navigating to a person's detail, so that the next OnAppearingAsync skips one
        /// reload and then clears the flag.
        /// </summary>
        private bool _skipRefreshData;
        private int total;
        public int PuntoReunionId { get; set; }
        private string _PendingPeopleTabLabel;
        private string _confirmedPeopleTabLabel;
        private string _searchText;
        private string _labelSinPersonas;
        private bool _sinPersonas;
        private ObservableCollection<PersonaPresente> _presentPeople;
        private ObservableCollection<PersonaPresente> _confirmedPeople;
        private PersonaPresente _personaPresenteSelected;
        private bool _isActivePresentPeople;
        private bool _isActiveConfirmedPeople;
        private string _searchPlaceHolder;
        public ICommand ServerSearchCommand { get; private set; }
        public ICommand CurrentPageChangedCommand { get; private set; }
        public ICommand LoadMorePersonasCommand { get; set; }
        public ICommand RefreshCommand { get; set; }
        /// <summary>
        /// Paging request sent with every fetch. A successful GetItems replaces it with the
        /// PagedCriteria the server returns, so later pages build on the server's values.
        /// </summary>
        private PagedCriteria _criteria;
        protected PagedCriteria Criteria
        {
            get
            {
                return _criteria;
            }
            set
            {
                SetProperty(ref _criteria, value);
            }

        }


        private bool _updatingList;
        public bool UpdatingList
        {
            get { return _updatingList; }
            set { SetProperty(ref _updatingList, value); }
        }
        /// <summary>
        /// Turns false when a fetch returns no rows, which stops LoadMorePersonas. Refresh, search
        /// and tab change set it back to true.
        /// </summary>
        private bool _thereAreMoreItems;
        /// <summary>
        /// Last search text actually sent. ServerSearch compares the bound SearchText against it.
        /// </summary>
        private string _oldSearchValue;
        /// <summary>
        /// Index of the loaded tab: 0 for pending, 1 for confirmed. Any other value loads nothing.
        /// </summary>
        private int _currentTabPage;
        /// <summary>
        /// True until the first CargarItems call. OnResumeActionsAsync does not refresh while it is
        /// still true.
        /// </summary>
        private bool _firstLoad;
        /// <summary>
        /// Confirmed and present counts come from the server on each load. The mark actions also
        /// adjust the confirmed count locally by one.
        /// </summary>
        private int _totalConfirmedPeople;
        private int _totalPresentPeople;
        /// <summary>
        /// Re-entrancy guard shared by both mark actions. Refresh also checks it, so the timer
        /// cannot reload the lists in the middle of a move.
        /// </summary>
        private bool _executeActionMarcajeConfirmacion;

        public string SearchText
        {
            get
            {
                return _searchText;
            }
            set
            {
                SetProperty(ref _searchText, value);
            }
        }
        public string SearchPlaceHolder
        {
            get
            {
                return _searchPlaceHolder;
            }
            set
            {
                SetProperty(ref _searchPlaceHolder, value);
            }

        }

        public string PendingPeopleTabLabel
        {
            get
            {
                return _PendingPeopleTabLabel;
            }
            set { SetProperty(ref _PendingPeopleTabLabel, value); }
        }
        public string ConfirmedPeopleTabLabel
        {
            get
            {
                return _confirmedPeopleTabLabel;
            }
            set { SetProperty(ref _confirmedPeopleTabLabel, value); }
        }
        public string LabelSinPersonas
        {
            get
            {
                return _labelSinPersonas;
            }
            set { SetProperty(ref _labelSinPersonas, value); }
        }

        public bool SinPersonas
        {
            get
            {
                return _sinPersonas;
            }
            private set
            {
                SetProperty(ref _sinPersonas, value);
            }
        }

        /// <summary>
        /// The getter creates an empty collection on first read, so bindings never see null unless
        /// the setter assigns null.
        /// </summary>
        public ObservableCollection<PersonaPresente> PresentPeople
        {
            get
            {
                return _presentPeople ?? (_presentPeople = new ObservableCollection<PersonaPresente>());
            }
            set
            {
                SetProperty(ref _presentPeople, value);
            }
        }

        public ObservableCollection<PersonaPresente> ConfirmedPeople
        {
            get
            {
                return _confirmedPeople ?? (_confirmedPeople = new ObservableCollection<PersonaPresente>());
            }
            set
            {
                SetProperty(ref _confirmedPeople, value);
            }
        }

        /// <summary>
        /// Stores the value first and then raises OnSelectedItem. The handler's Task is not
        /// awaited, so the setter returns before navigation finishes.
        /// </summary>
        public PersonaPresente SelectedItem
        {
            get { return _personaPresenteSelected; }
            set
            {
                SetProperty(ref _personaPresenteSelected, value);
                if (OnSelectedItem != null)
                {
                    OnSelectedItem(this, value);
                }
            }
        }
        public bool IsActivePresentPeople
        {
            get
            {
                return _isActivePresentPeople;
            }
            set
            {
                SetProperty(ref _isActivePresentPeople, value);
            }
        }

        public bool IsActiveConfirmedPersons
        {
            get
            {
                return _isActiveConfirmedPeople;
            }
            set
            {
                SetProperty(ref _isActiveConfirmedPeople, value);
            }
        }

        /// <summary>
        /// Total row count taken from the server's PagedCriteria. Search and tab change reset it to
        /// 0 before reloading.
        /// </summary>
        public int Total
        {
            get
            {
                return total;
            }
            set
            {
                SetProperty(ref total, value);
            }
        }
        private Timer _timer;

        public event ItemSelectedEventHandler OnSelectedItem;

        public delegate Task ItemSelectedEventHandler(object sender, PersonaPresente e);

        /// <summary>
        /// Resolves the services from the Autofac container and sets the screen texts. Paging
        /// starts at page 1, 40 rows per page, sorted ascending by "Apellidos".
        /// </summary>
        public PersonasPresentesPageVM()
            : base(updateContentBeforeAppearing: true, subscribeToLifeCycleEvents: true)
        {
            this.SearchText = string.Empty;
            _personasPresentesService = Bootstrapper.Container.Resolve<IPersonasPresentesService>();
            _equipoService = Bootstrapper.Container.Resolve<IEquipoBlocService>();
            _marcajesService = Bootstrapper.Container.Resolve<IMarcajesService>();
            _imageHelper = Bootstrapper.Container.Resolve<IImageHelper>();
            _webClientCaller = Bootstrapper.Container.Resolve<IWebClientCaller>();
            EstablecerTextosDeLaPantalla();
            _thereAreMoreItems = true;
            _firstLoad = true;
            // One-minute timer whose callback runs Refresh. Its start and stop are driven by the
            // lifecycle handlers below.
            _timer = new Timer(TimeSpan.FromMinutes(1), async () => await Refresh(), dueImmediately: true);

            ServerSearchCommand = new Command<string>(async text => await ServerSearch(text));
            // A tab switch resets paging to page 1 and Total to 0, then reloads the chosen tab and
            // clears its previous rows.
            CurrentPageChangedCommand = new Command<int>(async tabbedpage =>
            {
                _thereAreMoreItems = true;
                if (Criteria != null)
                {
                    Criteria.Page = 1;
                    Total = 0;
                }
                await CargarItems(tabbedpage, true);
            });
            RefreshCommand = new Command(async () => await Refresh());
            Criteria = new PagedCriteria
            {
                IsAscending = true,
                Page = 1,
                PageCount = 40,
                SortFieldName = "Apellidos",
                Total = 0,
            };
            LoadMorePersonasCommand = new Command(async () => await LoadMorePersonas());
        }

        /// <summary>
        /// Sets the meeting point sent with every fetch and carried in the MarkAs messages. It
        /// stays 0 if this is never called.
        /// </summary>
        public void InitData(int puntoReunionId)
        {
            PuntoReunionId = puntoReunionId;
        }

        /// <summary>
        /// On return from the detail page, the reload and the base call are skipped once. The
        /// subscriptions below run on every appearance and are removed again in
        /// OnDisappearingAsync, so handlers are not attached twice.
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

            OnSelectedItem += Handle_OnSelectedItem;
            SubscribeToMessages();
            Lifecycle.Instance.OnPause += HandleOnPause;

            if (_timer != null && !_timer.IsRunning)
            {
                _timer.Start();
            }
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            OnSelectedItem -= Handle_OnSelectedItem;
            UnsubscribeToMessages();
            Lifecycle.Instance.OnPause -= HandleOnPause;
            _timer.Stop();
        }
        /// <summary>
        /// Re-reads the screen texts and reloads the current tab unless nothing has been loaded
        /// yet. It also restarts the timer that HandleOnPause stopped.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            await Task.Delay(0);
            EstablecerTextosDeLaPantalla();
            if (!_firstLoad)
            {
                await Refresh();
            }
            if (_timer != null && !_timer.IsRunning)
            {
                _timer.Start();
            }
        }
        /// <summary>
        /// Title set here is replaced by UpdateTitle after every load or mark action.
        /// </summary>
        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.PERSONAS_PRESENTES;
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            PendingPeopleTabLabel = TMSettings.Textos.PENDIENTES;
            ConfirmedPeopleTabLabel = TMSettings.Textos.CONFIRMADOS;
            LabelSinPersonas = TMSettings.Textos.SIN_PERSONAS_FILTRO;
        }
        private void SubscribeToMessages()
        {
            // Each message carries the PersonaPresente to move. The sender is outside this class.
            MessagingCenter.Subscribe<PersonaPresente>(this, "MarkAsConfirmed", async person => await MarkAsConfirmed(person));
            MessagingCenter.Subscribe<PersonaPresente>(this, "MarkAsPending", async person => await MarkAsPending(person));
        }
        private void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<PersonaPresente>(this, "MarkAsConfirmed");
            MessagingCenter.Unsubscribe<PersonaPresente>(this, "MarkAsPending");
        }

        /// <summary>
        /// Returns at once if a mark action is already running. Otherwise it posts a confirmation
        /// with the user ID and null coordinates while a loading dialog is shown.
        /// </summary>
        private async Task MarkAsConfirmed(PersonaPresente persona)
        {
            if (_executeActionMarcajeConfirmacion)
            {
                return;
            }
            _executeActionMarcajeConfirmacion = true;
            var marcajeConfirmacion = new MarcajeConfirmacion
            {
                PersonaId = persona.Id,
                TipoPersona = (int)persona.TipoPersona,
                Coordenadas = null
            };
            WebClientResult result = null;
            using (UserDialogs.Instance.Loading(string.Empty))
            {
                result = await WebClientCaller.ExecuteAction(async () => await _marcajesService.PostMarcajeConfirmacion(TMSettings.UsuarioSettings.ID, marcajeConfirmacion));
            }
            // On success the person moves from pending to confirmed and the confirmed count goes
            // up by one; for example, 3/10 becomes 4/10. SinPersonas is then recalculated for the
            // pending list, and a message with the meeting point id notifies other subscribers.
            if (result.Success)
            {
                PresentPeople.Remove(persona);
                ConfirmedPeople.AddSorted(persona, _personaPresenteComparer);
                _totalConfirmedPeople = _totalConfirmedPeople + 1;
                UpdateTitle();
                SinPersonas = PresentPeople == null || !PresentPeople.Any();
                MessagingCenter.Send(new PuntoReunion { Id = PuntoReunionId.ToString() }, "MarkAsConfirmed_PuntosReunion");
            }
            else if (!result.WebApiException.IsUnauthorized)
            {
                var alertConfig = new AlertConfig
                {
                    Message = TMSettings.Textos.OPERACION_CANCELADA,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR,
                };
                ShowAlert(alertConfig);
            }
            _executeActionMarcajeConfirmacion = false;
        }

        /// <summary>
        /// Reverse of MarkAsConfirmed. It deletes the person's last punch record, moves the person
        /// back to pending in sorted order, and lowers the confirmed count by one.
        /// </summary>
        private async Task MarkAsPending(PersonaPresente persona)
        {
            if (_executeActionMarcajeConfirmacion)
            {
                return;
            }
            _executeActionMarcajeConfirmacion = true;
            WebClientResult result = null;
            using (UserDialogs.Instance.Loading(string.Empty))
            {
                result = await WebClientCaller.ExecuteAction(async () => await _marcajesService.DeleteUltimoMarcajePersona(TMSettings.UsuarioSettings.ID, persona.Id, persona.TipoPersona));
            }

            if (result.Success)
            {
                ConfirmedPeople.Remove(persona);
                PresentPeople.AddSorted(persona, _personaPresenteComparer);
                _totalConfirmedPeople = _totalConfirmedPeople - 1;
                UpdateTitle();
                SinPersonas = ConfirmedPeople == null || !ConfirmedPeople.Any();
                MessagingCenter.Send(new PuntoReunion { Id = PuntoReunionId.ToString() }, "MarkAsPending_PuntosReunion");
            }
            else if (!result.WebApiException.IsUnauthorized)
            {
                var alertConfig = new AlertConfig
                {
                    Message = TMSettings.Textos.OPERACION_CANCELADA,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR,
                };
                ShowAlert(alertConfig);
            }
            _executeActionMarcajeConfirmacion = false;
        }


        /// <summary>
        /// Formats as the confirmed label followed by "confirmed/present". For example, 4 confirmed
        /// of 10 present gives "&lt;label&gt;: 4/10".
        /// </summary>
        private void UpdateTitle()
        {
            Title = $"{TMSettings.Textos.CONFIRMADOS}: {_totalConfirmedPeople}/{_totalPresentPeople}";
        }

        /// <summary>
        /// Does nothing while a load or a mark action is running, so timer ticks cannot overlap
        /// them. It resets to page 1 but, unlike a tab change, leaves Total alone.
        /// </summary>
        private async Task Refresh()
        {
            if (!UpdatingList && !_executeActionMarcajeConfirmacion)
            {
                _thereAreMoreItems = true;
                if (Criteria != null)
                {
                    Criteria.Page = 1;
                }
                await CargarItems(_currentTabPage, true);
            }
        }
        /// <summary>
        /// Reloads only when SearchText differs from the last searched value, so submitting the
        /// same text twice does nothing. A new search restarts at page 1.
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
        /// Appends the next fetch without clearing the list. It stops once a fetch has come back
        /// empty.
        /// </summary>
        private async Task LoadMorePersonas()
        {
            if (_thereAreMoreItems)
            {
                await CargarItems(_currentTabPage, false);
            }
        }
        /// <summary>
        /// Clears both tab flags so that after a full reload only the tab just loaded is marked
        /// active.
        /// </summary>
        private void ClearActiveLists()
        {
            IsActivePresentPeople = false;
            IsActiveConfirmedPersons = false;
        }
        /// <summary>
        /// UpdatingList stays true for the whole fetch, and this is what makes Refresh skip. With
        /// deletePreviousData the target collection is cleared before the new rows are added;
        /// without it, rows are appended.
        /// </summary>
        private async Task CargarItems(int tabedpage, bool deletePreviousData = false)
        {
            _firstLoad = false;
            UpdatingList = true;
            if (deletePreviousData)
            {
                ClearActiveLists();
            }
            IList<PersonaPresente> alllist = null;
            using (UserDialogs.Instance.Loading(TMSettings.Textos.CARGANDO_DATOS))
            {
                _currentTabPage = tabedpage;
                switch (tabedpage)
                {
                    case 0:
                        var personasDTO = await GetItems(eEstadoConfirmacion.NoConfirmado);
                        alllist = personasDTO.Personas;
                        IsActivePresentPeople = true;
                        if (deletePreviousData)
                        {
                            PresentPeople.Clear();
                        }
                        foreach (var persona in alllist)
                        {
                            PresentPeople.Add(persona);
                        }
                        // The totals come from whichever tab was loaded, because the server
                        // returns both counts with either state.
                        _totalConfirmedPeople = personasDTO.PersonasConfirmadas;
                        _totalPresentPeople = personasDTO.PersonasPresentes;
                        SinPersonas = PresentPeople == null || !PresentPeople.Any();
                        break;
                    case 1:
                        var confirmedPersonasDTO = await GetItems(eEstadoConfirmacion.Confirmado);
                        alllist = confirmedPersonasDTO.Personas;
                        IsActiveConfirmedPersons = true;
                        if (deletePreviousData)
                        {
                            ConfirmedPeople.Clear();
                        }
                        foreach (var persona in alllist)
                        {
                            ConfirmedPeople.Add(persona);
                        }
                        _totalConfirmedPeople = confirmedPersonasDTO.PersonasConfirmadas;
                        _totalPresentPeople = confirmedPersonasDTO.PersonasPresentes;
                        SinPersonas = ConfirmedPeople == null || !ConfirmedPeople.Any();
                        break;
                    default:
                        break;
                }
                // For example, a page of 40 rows keeps paging enabled, while an empty page or an
                // unhandled tab index disables it.
                _thereAreMoreItems = alllist != null && alllist.Any();
            }
            UpdateTitle();
            UpdatingList = false;
            // Images are requested only after the loading dialog closes and UpdatingList is false,
            // so the rows show before their pictures. Only the rows from this fetch are processed.
            await GetImages(alllist);
        }

        /// <summary>
        /// Queries the service with the user, meeting point, search text, Criteria and confirmation
        /// state. On success it adopts the returned criteria and totals and maps the rows. On
        /// failure it shows a connection alert unless the error is unauthorized, then returns an
        /// empty list with zero counts.
        /// </summary>
        protected virtual async Task<PersonaPresenteDTO> GetItems(eEstadoConfirmacion estadoConfirmacion)
        {
            var usuarioConectado = TMSettings.UsuarioSettings.ID;
            IList<PersonaPresente> alllist = new List<PersonaPresente>();
            int personasPresentes = 0;
            int personasConfirmadas = 0;
            var result = await WebClientCaller.ExecuteAction(async () => await _personasPresentesService.GetPersonasPorPuntoReunion(usuarioConectado, PuntoReunionId, SearchText, Criteria, estadoConfirmacion));
            if (result.Success)
            {
                var personasList = result.Result.Personas;
                personasPresentes = result.Result.PersonasPresentes;
                personasConfirmadas = result.Result.PersonasConfirmadas;
                Criteria = result.Result.PagedCriteria;
                Total = result.Result.PagedCriteria.Total;
                alllist = Mapper.Map<List<PersonaPresente>>(personasList);
            }
            else if (!result.WebApiException.IsUnauthorized)
            {
                var alertConfig = new AlertConfig
                {
                    Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                    Title = TMSettings.Textos.ERROR,
                    OkText = TMSettings.Textos.ACEPTAR,
                };
                ShowAlert(alertConfig);
            }
            // Sorting applies within this page only; earlier pages already in the collection are
            // not re-sorted against it.
            var alist = alllist.OrderBy(x => x, _personaPresenteComparer).ToList();

            return new PersonaPresenteDTO
            {
                Personas = alist,
                PersonasPresentes = personasPresentes,
                PersonasConfirmadas = personasConfirmadas
            };
        }

        /// <summary>
        /// Each person first gets the default image declared on its TipoPersona value. People of
        /// type Persona with a photo then have their image fetched one at a time; everyone else
        /// gets "user_blue".
        /// </summary>
        protected virtual async Task GetImages(IList<PersonaPresente> personas)
        {
            var usuarioConectado = TMSettings.UsuarioSettings.ID;
            foreach (var person in personas)
            {
                person.Image = ImageSource.FromResource(person.TipoPersona.GetAttribute<TipoPersonaDefaultImageAttribute>().Source);
                if (person.TipoPersona == eTipoPersona.Persona && person.TieneFoto)
                {
                    var result = await _webClientCaller.ExecuteAction(async () => await _equipoService.GetImagenPersona(usuarioConectado, person.Id));
                    // Not-found and unauthorized errors stay silent; any other failure with an
                    // exception shows a connection alert.
                    if (!result.Success && result.WebApiException != null && result.WebApiException.HttpStatusCode != HttpStatusCode.NotFound && !result.WebApiException.IsUnauthorized)
                    {
                        var alertConfig = new AlertConfig
                        {
                            Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                            Title = TMSettings.Textos.ERROR,
                            OkText = TMSettings.Textos.ACEPTAR,
                        };
                        ShowAlert(alertConfig);
                    }
                    person.Stream = result.Result;
					// A null or zero-length result falls back to "user_blue" instead of decoding
					// the bytes.
					person.Image = (result.Result != null && result.Result.Length > 0) ? _imageHelper.ObtenerImageSource(result.Result) : ImageSource.FromResource("user_blue");
                }
                else
                {
                    person.Image = ImageSource.FromResource("user_blue");
                }
            }
        }

        /// <summary>
        /// A null selection is ignored. Otherwise the reload on return is suppressed, and the
        /// person is mapped to a detail model and pushed with it.
        /// </summary>
        private async Task Handle_OnSelectedItem(object sender, PersonaPresente e)
        {
            if (e != null)
            {
                _skipRefreshData = true;
                var detalle = Mapper.Map<PersonaPresenteDetalle>(e);
                await Navigator.PushAsync<PersonaPresentePageVM>(vm => vm.PersonaPresente = detalle);
            }
        }


        /// <summary>
        /// Stops the timer while the app is paused; OnResumeActionsAsync starts it again.
        /// </summary>
        protected virtual void HandleOnPause(object sender, System.EventArgs e)
        {
            if (_timer != null && _timer.IsRunning)
            {
                _timer.Stop();
            }
        }
    }
}
