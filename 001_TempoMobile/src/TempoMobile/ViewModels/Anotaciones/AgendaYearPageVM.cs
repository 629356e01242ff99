/*
 * Shows a year of annotation events and holidays, read from a shared agenda service that keeps
 * per-year dictionaries of events, filtered events and holiday dates. Changing the year downloads
 * that year from the annotations service, stores it in the shared dictionaries, re-filters it, and
 * rebuilds Events and Holidays on the main thread. Returning from the request page merges the new
 * annotations and holiday days into the same dictionaries. The flags _skipAddEvents and
 * _disableSetEvents tie this to navigation: they decide whether the next Init rebuilds the view
 * and whether disappearing resets the service's filter to OldYear.
 */
namespace TempoMobile.ViewModels.Anotaciones
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Acr.UserDialogs;
    using AutoMapper;
    using Core.Models.Calendar.Month;
    using Core.Services.Interfaces;
    using static Core.TMSettings;
    using Core.WebApiHelpers;
    using FenveRix;
    using FenveRix.Controls;
    using Autofac;
    using Base;
    using Xamarin.Forms;
    using Calendar;
    using Calendar.Month;
    using Core;
    using Core.Extensions;
    using WebClient.PCL;
    using WebClient.PCL.Models;

    public class AgendaYearPageVM : TMBaseViewModel
    {
        #region Members

        /// <summary>
        /// The first call to the parameterless Init only clears this flag; later calls rebuild
        /// Events and Holidays.
        /// </summary>
        private bool firstTime = true;
        /// <summary>
        /// Stops DownloadEvents from starting while another download is running; it is cleared at
        /// the end of a completed download.
        /// </summary>
        private bool _syncing;
        private bool _syncingHolidays;
        /// <summary>
        /// Set before opening the request page so the Init on return skips its rebuild, because
        /// OnAnnotationRequest rebuilds the view itself and then clears the flag.
        /// </summary>
        private bool _skipAddEvents;
        /// <summary>
        /// Set before leaving for the month view or the request page so OnDisappearingAsync keeps
        /// the service's current filter; OnAppearingAsync clears it again.
        /// </summary>
        private bool _disableSetEvents;
        private int _year;
        /// <summary>
        /// Holds the year the page opened with; ChangeYearAsync never changes it, so disappearing
        /// restores the filter for this year.
        /// </summary>
        private int _oldYear;
        private BulkObservableCollection<DayEventModel> _events;

        /// <summary>
        /// Starts empty so bindings never see null before holidays load.
        /// </summary>
        private IEnumerable<DateTime> _holidays = Enumerable.Empty<DateTime>();

        private IDictionary<int, BulkObservableCollection<DayEventModel>> dictionaryEvents = new Dictionary<int, BulkObservableCollection<DayEventModel>>();

        /// <summary>
        /// Assigned a deferred SelectMany query, so each enumeration reads the service dictionary's
        /// contents at that moment.
        /// </summary>
        private IEnumerable<DayEventModel> AllEvents = new List<DayEventModel>();

        /// <summary>
        /// Orders the candidate events of one day; the first event after sorting is the one shown.
        /// </summary>
        private readonly YearEventComparer _eventComparer = new YearEventComparer();

        private readonly IAnotacionesService _anotacionesService;

        #endregion

        #region Commands

        private Command filterAnnotationCommand;
        private Command newAnnotationCommand;

        #endregion Commands

        #region Properties
        private IAgendaService _agendaService;

        public bool syncing
        {
            get { return _syncing; }
            set { this.SetProperty(ref _syncing, value); }
        }

        public int Year
        {
            get { return _year; }
            set { this.SetProperty(ref _year, value); }
        }

        public int OldYear
        {
            get { return _oldYear; }
            set { this.SetProperty(ref _oldYear, value); }
        }

        /// <summary>
        /// Created on first access and changed only through main-thread dispatches in
        /// AddEventsToDays.
        /// </summary>
        public BulkObservableCollection<DayEventModel> Events
        {
            get { return _events ?? (_events = new BulkObservableCollection<DayEventModel>()); }
        }

        public IEnumerable<DateTime> Holidays
        {
            get { return _holidays; }
            set { this.SetProperty(ref _holidays, value); }
        }

        public ICommand ChangeYearCommand { get; set; }

        public ICommand ShowMonthCommand { get; set; }

        public Command NewAnnotationCommand
        {
            get
            {
                return newAnnotationCommand ?? (newAnnotationCommand = new Command(async () =>
                {
                    await NavigatoToRequestAnnotation();
                }));
            }
        }

        public Command FilterAnnotationsCommand
        {
            get
            {
                return filterAnnotationCommand ?? (filterAnnotationCommand = new Command(async () =>
                {
                    await NavigateToFilterAnnotations();
                }));
            }
        }

        #endregion Properties

        /// <summary>
        /// Resolves both services from the container. The commands cast their parameter, so the
        /// binding must pass an int year or a DateTime, or the cast throws.
        /// </summary>
        public AgendaYearPageVM() : base(false, false)
        {
            _anotacionesService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAnotacionesService>();
            _agendaService = FenveRix.Bootstrapping.Bootstrapper.Container.Resolve<IAgendaService>();

            this.EstablecerTextosDeLaPantalla();
            ChangeYearCommand = new Command<object>(async year => await this.ChangeYearAsync((int)year));
            ShowMonthCommand = new Command<object>(async date => await this.ShowMonthAsync((DateTime)date));
        }

        /// <summary>
        /// Sets both years synchronously and starts loading in the background without awaiting it,
        /// so the caller resumes before Events and Holidays are filled.
        /// </summary>
        public async Task Init(DateTime date)
        {
            this.Year = date.Year;
            this.OldYear = date.Year;
            _ = Task.Run(async () =>
            {
                using (this.ShowLoading(Textos.CARGANDO_DATOS))
                {
                    AllEvents = _agendaService.DictionaryEvents
                        .SelectMany(x => x.Value);
                    AddEventsToDays();
                    AddHolidaysToYear();
                }
            });
        }

        /// <summary>
        /// Ignores the first call. Later calls rebuild from the cached dictionaries, unless the
        /// request page set _skipAddEvents; in that case the flag is consumed and no rebuild
        /// happens.
        /// </summary>
        public override void Init()
        {
            Task.Run(async () =>
            {
                if (!firstTime)
                {
                    if (!_skipAddEvents)
                    {
                        using (this.ShowLoading(Textos.CARGANDO_DATOS))
                        {
                            AddEventsToDays();
                            AddHolidaysToYear();
                        }
                    }
                    else
                    {
                        _skipAddEvents = false;
                    }
                }
                else
                {
                    firstTime = false;
                }
            });
        }

        /// <summary>
        /// Fetches the whole year, from the start to the end of January 1 of Year, and writes the
        /// results into the service's shared dictionaries.
        /// </summary>
        private async Task DownloadEvents()
        {
            if (this.syncing)
            {
                return;
            }

            this.syncing = true;
            using (this.ShowLoading(Textos.CARGANDO_DATOS))
            {
                var newDate = new DateTime(this.Year, 1, 1);

                var response = await this.WebClientCaller.ExecuteAction(() =>
                    this._anotacionesService.GetAnotaciones(UsuarioSettings.ID, newDate.InicioDeAnyo(), newDate.FinalDeAnyo()));

                if (response.Success && response.Result != null)
                {
                    if (response.Result.Annotations != null)
                    {
                        // Mapped events outside Year are dropped, so only events of the requested
                        // year are stored under that year's key.
                        var events = Mapper.Map<List<DayEventModel>>(response.Result.Annotations.ToList())
                            .Where(ev => ev.Date.Year == Year)
                            .ToList();
                        // An existing list is cleared and refilled in place, so anything holding
                        // that list sees the new contents; a year not yet cached gets the new
                        // list.
                        if (_agendaService.DictionaryEvents.ContainsKey(this.Year))
                        {
                            _agendaService.DictionaryEvents[this.Year].Clear();
                            _agendaService.DictionaryEvents[this.Year].AddRange(events);
                        }
                        else
                        {
                            _agendaService.DictionaryEvents.Add(this.Year, events);
                        }
                        // Recomputes the filtered dictionary that AddEventsToDays reads, so it
                        // must run before the rebuild.
                        _agendaService.SetFilteredEvents(this.Year);
                        AddEventsToDays();
                    }

                    if (response.Result.ResultadosDia != null)
                    {
                        // Holidays are stored only for a year not cached yet, so a cached year
                        // keeps its earlier dates. An empty result is not stored, and
                        // AddHolidaysToYear then leaves the current Holidays shown.
                        if (!_agendaService.Holidays.ContainsKey(this.Year))
                        {
                            var holidays = response.Result.ResultadosDia
                                .Where(res => res.Festivo)
                                .Select(res => res.Fecha)
                                .ToList();

                            if (holidays.Any())
                            {
                                _agendaService.Holidays.Add(this.Year, holidays);
                            }
                        }

                        AddHolidaysToYear();
                    }
                }
                else if (response.WebApiException != null && !response.WebApiException.IsUnauthorized)
                {
                    var message = string.IsNullOrEmpty(response.WebApiException.Error?.message) ?
                        response.WebApiException.Message : response.WebApiException.Error?.message;

                    var alertConfig = new AlertConfig
                    {
                        Message = message ?? string.Empty,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR,
                    };

                    this.ShowAlert(alertConfig);
                }
                else if (response.NoConnectivity)
                {
                    var alertConfig = new AlertConfig
                    {
                        Message = response.NoServerConnectivity ?
                            Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
                        Title = Textos.ERROR,
                        OkText = Textos.ACEPTAR,
                    };

                    this.ShowAlert(alertConfig);
                }
                syncing = false;
            }
        }

        public override Task OnAppearingAsync()
        {
            _disableSetEvents = false;
            return base.OnAppearingAsync();
        }

        /// <summary>
        /// Resets the service's filter to the opening year, unless ShowMonthAsync or the request
        /// page set _disableSetEvents.
        /// </summary>
        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            if (!_disableSetEvents)
            {
                _agendaService.SetFilteredEvents(this.OldYear);
            }
        }

        protected override async Task OnResumeActionsAsync()
        {
            await Task.Delay(0);
            this.EstablecerTextosDeLaPantalla();
        }

        /// <summary>
        /// Year is set before the download because DownloadEvents reads it for both the date range
        /// and the dictionary key.
        /// </summary>
        private async Task ChangeYearAsync(int year)
        {
            this.Year = year;
            await this.DownloadEvents();
        }

        /// <summary>
        /// Builds a selected day from the filtered events whose Date equals the given DateTime
        /// exactly, so time parts must match. It then pops back and initializes the previous view
        /// model with that day.
        /// </summary>
        private async Task ShowMonthAsync(DateTime date)
        {
            // Keeps the filter for the currently shown Year when this page disappears.
            _disableSetEvents = true;
            var selectedDay = new DayDataModel(date, false) { Selected = true };
            if (_agendaService.DictionaryEventsFilteredIgnoreHorarioGrupoHorario.ContainsKey(selectedDay.Date.Year))
            {
                selectedDay.Events.AddRange(
                    _agendaService.DictionaryEventsFilteredIgnoreHorarioGrupoHorario[selectedDay.Date.Year]
                        .Where(ev => ev.Date == date)
                        .ToList());
            }

            ((await this.Navigator.PopAsync()).To as TMBaseViewModel).Init(selectedDay);
        }

        private void EstablecerTextosDeLaPantalla()
        {
            this.Title = Textos.AGENDA;
        }

        /// <summary>
        /// Reduces the filtered events of Year to one event per calendar day: full-day events win
        /// over hour-range ones, and within a type the comparer's first one wins. Example: a day
        /// with an 09:00–11:00 HourRange event and a FullDay event shows the FullDay one. If Year
        /// has no filtered entry, Events is left unchanged.
        /// </summary>
        private void AddEventsToDays()
        {
            if (!_agendaService.DictionaryEventsFilteredIgnoreHorarioGrupoHorario.ContainsKey(Year))
            {
                return;
            }

            // The clear is queued to the main thread before the add at the end, so the old days
            // are removed before the new ones arrive.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Events.Any())
                {
                    Events.ClearAll();
                }
            });

            if (!_agendaService.DictionaryEventsFilteredIgnoreHorarioGrupoHorario.ContainsKey(Year))
            {
                return;
            }
            var yearEvents = _agendaService.DictionaryEventsFilteredIgnoreHorarioGrupoHorario[Year];

            // A null or empty list for the year leaves Events only cleared.
            if (yearEvents != null && yearEvents.Any())
            {
                var distinctDays =
                    yearEvents
                        .Select(ev => ev.Date.Date)
                        .Distinct()
                        .ToList();

                var listEvents = new List<DayEventModel>();

                foreach (var day in distinctDays)
                {
                    DayEventModel info = null;
                    var inApp = yearEvents
                        .Where(ev => ev.Date.Date == day.Date && ev.Type == eEventType.FullDay).ToList();

                    if (inApp.Any())
                    {
                        inApp.Sort(_eventComparer);
                        info = inApp.FirstOrDefault();
                    }
                    else
                    {
                        var inappRequest = yearEvents
                            .Where(ev => ev.Date.Date == day.Date && ev.Type == eEventType.HourRange).ToList();
                        inappRequest.Sort(_eventComparer);
                        info = inappRequest.FirstOrDefault();
                    }

                    listEvents.Add(info);
                }

                // The list is built off the main thread and added in one bulk call.
                Device.BeginInvokeOnMainThread(() => Events.AddRange(listEvents));
            }
        }

        /// <summary>
        /// Replaces Holidays with a copy of the cached dates for Year; nothing changes if the year
        /// has none cached.
        /// </summary>
        private void AddHolidaysToYear()
        {
            // Year is captured so the key that is checked is the same key read inside the
            // dispatched lambda.
            var year = Year;
            if (!_agendaService.Holidays.ContainsKey(year))
            {
                return;
            }

            ThreadHelper.RunOnMainThread(() =>
            {
                Holidays = _agendaService.Holidays[year]?.ToList();
            });
        }

        #region Navegacion

        /// <summary>
        /// Opens the request page only with either request permission. It subscribes
        /// OnAnnotationRequest to get the results, and sets both flags so the return neither resets
        /// the filter nor rebuilds twice.
        /// </summary>
        private async Task NavigatoToRequestAnnotation()
        {
            if (PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
            {
                this._disableSetEvents = true;
                this._skipAddEvents = true;
                await this.Navigator.PushAsync<RequestAnnotationPageVM>(
                    vm => vm.OnAnnotationRequested += OnAnnotationRequest);
            }
        }

        /// <summary>
        /// Passes the shown year to the filter page.
        /// </summary>
        private async Task NavigateToFilterAnnotations()
        {
            await this.Navigator.PushAsync<FiltroAnotacionesPageVM>(
                    vm => { vm.Year = this.Year; });
        }

        /// <summary>
        /// Handles results from the request page: it shows each result's message and merges
        /// successful annotations and holiday days into the shared dictionaries. It then re-filters
        /// and rebuilds for the shown Year.
        /// </summary>
        private async void OnAnnotationRequest(object sender, IEnumerable<ResultadoSolicitudAnotacion> annotations)
        {
            using (ShowLoading(Textos.CARGANDO_DATOS))
            {
                // Day results are taken only from the first result.
                var resultadosDia = annotations.FirstOrDefault()?.ResultadosDia ?? Enumerable.Empty<ResultadoDia>();

                foreach (var anot in annotations.Where(anot => !string.IsNullOrEmpty(anot.Mensaje)))
                {
                    // A result without a completed request gets the error title; a completed one
                    // gets an empty title.
                    ShowAlert(anot.Mensaje,
                        anot.SolicitudRealizada ? string.Empty : Textos.ERROR,
                        Textos.ACEPTAR);
                }
                var netEvents = annotations
                    .Where(anot => anot.SolicitudRealizada)
                    .Select(anot => anot.Anotacion)
                    .ToList();

                // Takes the first successful annotation's start date, not the latest. Annotations
                // are split up to 31 December of that date's year.
                var maxDate = netEvents.Select(x => x.FechaInicio).FirstOrDefault();
                var devEvents = Mapper.Map<List<DayEventModel>>(netEvents.SplitAnnotations(new DateTime(maxDate.Year, 12, 31)));

                var distinctYears = devEvents.Select(ev => ev.Date.Year).Distinct().ToList();

                // New events are appended to each year's cached list, not replacing it.
                foreach (var year in distinctYears)
                {
                    var calendarEvents = devEvents.Where(ev => ev.Date.Year == year).ToList();
                    if (_agendaService.DictionaryEvents.ContainsKey(year))
                    {
                        _agendaService.DictionaryEvents[year].AddRange(calendarEvents);
                    }
                    else
                    {
                        _agendaService.DictionaryEvents.Add(year, calendarEvents);
                    }
                }

                _agendaService.SetFilteredEvents(this.Year);
                AddEventsToDays();

                if (resultadosDia.Any())
                {
                    // Holidays are merged per year. Cached dates equal to incoming ones are
                    // removed, then the incoming dates are added, so no date appears twice.
                    // Example: cached [6 Jan, 25 Dec] and incoming [25 Dec, 8 Dec] become [6 Jan,
                    // 8 Dec, 25 Dec] in some order. A year with no holiday in the results keeps
                    // its cache.
                    var distinctYearsHolidays = resultadosDia.Select(res => res.Fecha.Year).Distinct().ToList();

                    foreach (var yearHoliday in distinctYearsHolidays)
                    {
                        var holidays = resultadosDia
                            .Where(res => res.Fecha.Year == yearHoliday && res.Festivo)
                            .Select(res => res.Fecha)
                            .ToList();

                        if (holidays.Any())
                        {
                            if (_agendaService.Holidays.ContainsKey(yearHoliday))
                            {
                                var listHolidays = _agendaService.Holidays[yearHoliday].ToList();

                                foreach (
                                    var hol in
                                        _agendaService.Holidays[yearHoliday].ToList()
                                            .Where(hol => holidays.Contains(hol.Date)))
                                {
                                    listHolidays.Remove(hol);
                                }

                                foreach (var hol in holidays)
                                {
                                    listHolidays.Add(hol);
                                }
                                _agendaService.Holidays[yearHoliday] = listHolidays;
                            }
                            else
                            {
                                _agendaService.Holidays.Add(yearHoliday, holidays);
                            }
                        }
                    }

                    AddHolidaysToYear();
                }
                // Clears the flag set before navigation so the next Init rebuilds normally.
                this._skipAddEvents = false;
            }
        }

        #endregion
    }
}
