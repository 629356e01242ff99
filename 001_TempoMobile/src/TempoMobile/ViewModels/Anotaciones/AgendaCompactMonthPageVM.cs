/*
 * Drives a compact monthly agenda screen. It builds a month calendar around a selected day and
 * fills each day, and the selected day's list, with annotation events and the month's holidays. It
 * lets the user change month, open a detail page, filter, request and delete annotations. Events
 * and holidays are cached per year in the shared agenda service, and every change rebuilds the day
 * lists from the filtered per-year list. An uncached year is downloaded from the web API, a cached
 * one is only refiltered, and changes to bound collections run on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Controls;
using TempoMobile.Calendar;
using TempoMobile.Calendar.Month;
using TempoMobile.Core;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Extensions;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.ViewModels.Anotaciones;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Anotaciones
{
    /// <summary>
    /// View model for the month page. Init or Init(object) must run before any command, because
    /// every method reads MonthModel.
    /// </summary>
    public class AgendaCompactMonthPageVM : TMBaseViewModel
    {

        /// <summary>
        /// Set while DownloadEvents runs, so a second download request returns at once instead of
        /// overlapping.
        /// </summary>
        private bool _syncing;
        /// <summary>
        /// Raised before opening the request page. The next Init call sees it, skips reloading
        /// events and holidays once, and clears it. The request callback also clears it after
        /// merging new data.
        /// </summary>
        private bool _skipAddDays;
        private readonly IAnotacionesService _annotationsService;
        private Command newAnnotationCommand;
        private Command filterAnnotationCommand;
        private Command navigateToDetailCommand;

        /// <summary>
        /// Backing field for Events, created on first access.
        /// </summary>
        private BulkObservableCollection<DayEventModel> _events;
        public bool syncing { get { return _syncing; } set { SetProperty(ref _syncing, value); } }
        /// <summary>
        /// Defaults to today, so calling Init() without passing a day builds the current month.
        /// </summary>
        private DayDataModel _selectedDay = new DayDataModel(DateTime.Today.Date, false);
        private MonthDataModel _monthModel;
        /// <summary>
        /// Model that contains the information of anotations for the month
        /// </summary>
        public MonthDataModel MonthModel { get { return _monthModel; } set { SetProperty(ref _monthModel, value); } }
        /// <summary>
        /// Model that contains the information of the selected day by the user
        /// </summary>
        public DayDataModel SelectedDay { get { return _selectedDay; } set { SetProperty(ref _selectedDay, value); } }


        private DayEventModel _selectedAnnotation;
        /// <summary>
        /// Setting a value also runs NavigateToDetailCommand with it. NavigateToDetailAsync resets
        /// this to null at its end, which runs the command again with null, and that call stops at
        /// its null guard.
        /// </summary>
        public DayEventModel SelectedAnnotation { get { return _selectedAnnotation; } set { SetProperty(ref _selectedAnnotation, value); NavigateToDetailCommand.Execute(value); } }


        /// <summary>
        /// Shared cache holding per-year event dictionaries, their filtered copies and holiday
        /// dates. This class reads and changes them directly.
        /// </summary>
        private IAgendaService _agendaService;

        /// <summary>
        /// Here you can add or remove annotations without modifying the main dictionary
        /// </summary>
        public BulkObservableCollection<DayEventModel> Events
        {
            get
            {
                // Holds only the selected day's events, in the order built by AddEventsToDays.
                return _events ?? (_events = new BulkObservableCollection<DayEventModel>());
            }
        }

        /// <summary>
        /// One comparer reused to order each event group before it is added to a list.
        /// </summary>
        readonly MonthEventComparer _eventComparer = new MonthEventComparer();

        public ICommand ChangeMonthCommand { get; set; }

        public ICommand ChangeYearCommand { get; set; }


        public ICommand SelectedDayCommand { get; set; }

        public Command FilterAnnotationsCommand
        {
            get
            {
                // Each command is created on first access and reused afterwards.
                return filterAnnotationCommand ?? (filterAnnotationCommand = new Command(async () => await NavigateToFilterAnnotations()));
            }
        }

        public Command NewAnnotationCommand
        {
            get
            {
                return newAnnotationCommand ?? (newAnnotationCommand =
                           new Command(async () => await NavigatoToRequestAnnotation()));
            }
        }

        public Command NavigateToDetailCommand
        {
            get
            {
                return navigateToDetailCommand ?? (navigateToDetailCommand =
                    new Command(async (model) => await NavigateToDetailAsync((DayEventModel)model)));
            }
        }

        /// <summary>
        /// Dependencies come from the Autofac container rather than constructor parameters, and the
        /// title is set right away.
        /// </summary>
        public AgendaCompactMonthPageVM() : base(loadCommands: false, showKnockout: false)
        {
            _annotationsService = Bootstrapper.Container.Resolve<IAnotacionesService>();
            _agendaService = Bootstrapper.Container.Resolve<IAgendaService>();

            // The offset is the number of months to move, for example -1 for previous and 1 for
            // next.
            ChangeMonthCommand = new Command<int>(async (offset) => { await ChangeDateAsync(offset); });
            ChangeYearCommand = new Command(async () => { await ChangeYear(); });


            // A tapped calendar cell becomes the selected day, and the lists are refilled.
            SelectedDayCommand = new Command<DayDataModel>((dayModel) =>
            {
                DaySelected(dayModel);
            });
            EstablecerTextosDeLaPantalla();
        }

        #region Message Center

        void SubscribeToMessages()
        {
            // A DeleteEvent message carrying a DayEventModel starts the confirmation and deletion
            // flow in DeleteAsync.
            MessagingCenter.Subscribe<DayEventModel>(this, "DeleteEvent", async (@event) =>
            {
                await DeleteAsync(@event);
            });
        }

        void UnsubscribeToMessages()
        {
            MessagingCenter.Unsubscribe<DayEventModel>(this, "DeleteEvent");
        }

        #endregion

        #region Events

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();

            // Subscribed on appearing and removed on disappearing, so delete messages are handled
            // only while the page is shown.
            SubscribeToMessages();
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();

            UnsubscribeToMessages();
        }

        protected override async Task OnResumeActionsAsync()
        {
            // Task.Delay(0) completes at once. It only keeps the override async while the title is
            // refreshed from current settings.
            await Task.Delay(0);
            EstablecerTextosDeLaPantalla();
        }

        public override void Init(object selectedDay)
        {
            // Expects a DayDataModel, and the month built next is based on its date.
            SelectedDay = selectedDay as DayDataModel;
            Init();
        }

        public override void Init()
        {
            // A fresh month model replaces the old one, so day event lists are rebuilt below
            // rather than kept.
            MonthModel = new MonthDataModel(SelectedDay.Date.Year, SelectedDay.Date.Month);

            // Marks the calendar cell for the selected date as selected.
            MonthModel.Days.FirstOrDefault(ev => ev.Date == SelectedDay.Date).Selected = true;

            // Reloading here reads only the cache and never downloads, so a year missing from the
            // cache leaves days and holidays unfilled.
            if (!_skipAddDays)
            {
                using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                {
                    AddEventsToDays();
                    AddHolidaysToMonth();
                }
            }
            else
            {
                _skipAddDays = false;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Method to change the text on the screen depending on the settings
        /// </summary>
        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.AGENDA;
        }

        /// <summary>
        /// Method that changes the properties of the calendar model that we use to render
        /// </summary>
        async Task ChangeDateAsync(int offset)
        {
            // Offset -1 on a March model gives the February model of the same year; offset 1 on
            // December rolls over to January of the next year.
            var newDate = MonthModel.Date.AddMonths(offset);
            MonthModel = new MonthDataModel(newDate.Year, newDate.Month);
            // Picks the first day of the new month; the month filter skips any cells from another
            // month that Days holds. For offset 1 from December, the first January cell becomes
            // SelectedDay.
            SelectedDay = MonthModel.Days.FirstOrDefault(day => day.Date.Month == newDate.Month);
            SelectedDay.Selected = true;

            // A year already in DictionaryEvents is only refiltered and redrawn; an unknown year
            // triggers a download of that year.
            if (_agendaService.DictionaryEvents.ContainsKey(MonthModel.Date.Year))
            {
                using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                {
                    _agendaService.SetFilteredEvents(MonthModel.Date.Year);
                    AddEventsToDays();
                    AddHolidaysToMonth();
                }
            }
            else
            {
                await DownloadEvents();
            }
        }

        /// <summary>
        /// Method that consumes the service that gets the annotations from the Web API
        /// </summary>
        async Task DownloadEvents()
        {
            // Guard against overlapping downloads; the flag is cleared at the end of the loading
            // scope.
            if (syncing)
                return;

            syncing = true;

            using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                // Requests the user's annotations from InicioDeAnyo to FinalDeAnyo of the month's
                // date, through WebClientCaller, whose result carries Success, Result and
                // WebApiException.
                var result = await WebClientCaller.ExecuteAction(() => _annotationsService.GetAnotaciones(TMSettings.UsuarioSettings.ID, MonthModel.Date.InicioDeAnyo(), MonthModel.Date.FinalDeAnyo()));
                if (result.Success && result.Result != null)
                {
                    {
                        if (result.Result.Annotations != null)
                        {
                            var events = Mapper.Map<List<DayEventModel>>(result.Result.Annotations.ToList());

                            // Only events dated in the displayed year are stored under that year's
                            // key.
                            var mapped = events.Where(ev => ev.Date.Year == MonthModel.Date.Year).ToList();

                            // A reload replaces the year's list entirely, so events gone from the
                            // server also leave the cache.
                            if (_agendaService.DictionaryEvents.ContainsKey(MonthModel.Date.Year))
                            {
                                _agendaService.DictionaryEvents[MonthModel.Date.Year].Clear();
                                _agendaService.DictionaryEvents[MonthModel.Date.Year] = mapped;
                            }
                            else
                            {
                                _agendaService.DictionaryEvents.Add(MonthModel.Date.Year, mapped);
                            }

                            // The filtered dictionary must be refreshed before AddEventsToDays,
                            // which reads only DictionaryEventsFiltered.
                            _agendaService.SetFilteredEvents(MonthModel.Date.Year);
                            AddEventsToDays();
                        }

                        if (result.Result.ResultadosDia != null)
                        {
                            // Holidays for a year are stored once, and a later download of the
                            // same year does not replace them. A year with no Festivo days gets no
                            // entry, so AddHolidaysToMonth returns early for it.
                            if (!_agendaService.Holidays.ContainsKey(MonthModel.Date.Year))
                            {
                                var holidays = result.Result.ResultadosDia.Where(res => res.Festivo).Select(res => res.Fecha).ToList();
                                if (holidays.Any())
                                    _agendaService.Holidays.Add(MonthModel.Date.Year, holidays);
                            }

                            AddHolidaysToMonth();
                        }
                    }
                }
                else if (result.WebApiException != null && !result.WebApiException.IsUnauthorized)
                {
                    // Prefers the server's error message; when that is null or empty, the
                    // exception's own Message is shown. Unauthorized errors show no alert here.
                    var message = string.IsNullOrEmpty(result.WebApiException.Error?.message)
                        ? result.WebApiException.Message
                        : result.WebApiException.Error?.message;

                    ShowAlert(new AlertConfig()
                    {
                        Message = message ?? string.Empty,
                        Title = TMSettings.Textos.ERROR,
                        OkText = TMSettings.Textos.ACEPTAR
                    });
                }

                // Cleared after either outcome, so the next month change can download again.
                syncing = false;
            }
        }

        /// <summary>
        /// Handles the case where the user wants to select another month in the calendar
        /// </summary>
        async Task ChangeYear()
        {
            // Stamps StartTime in the shared service before opening the year page, which is
            // initialised with the current month's date.
            _agendaService.StartTime = DateTime.Now;
            await Navigator.PushAsync<AgendaYearPageVM>(async vm =>
            {
                await vm.Init(MonthModel.Date);
            });
        }

        void DaySelected(DayDataModel dayModel)
        {
            // Changing the selected day refills Events and every day's list from the filtered
            // cache.
            using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                SelectedDay = dayModel;
                AddEventsToDays();
            }
        }

        /// <summary>
        /// Method that maps the annotation events so that we can access them from the calendar
        /// </summary>
        void AddEventsToDays()
        {
            // With no filtered entry for the displayed year nothing is touched, so Events and the
            // day lists keep their previous contents.
            if (!_agendaService.DictionaryEventsFiltered.ContainsKey(MonthModel.Date.Year))
                return;

            List<DayEventModel> events = _agendaService.DictionaryEventsFiltered[MonthModel.Date.Year];

            // A null or empty list only clears Events; the day lists are left as they were.
            if (events != null && events.Any())
            {
                // The bound collections are changed on the main thread because views observe them.
                ThreadHelper.RunOnMainThread(() =>
                {
                    SelectedDay.Events.ClearAll();
                    if (Events.Any())
                        Events.ClearAll();

                    // Groups the selected day's events by type: FullDay first, then HourRange,
                    // then every other type, each sorted with the comparer. For a day with one
                    // HourRange and two FullDay events, Events ends as FullDay, FullDay,
                    // HourRange.
                    var vacs = events.Where(ev => ev.Date == SelectedDay.Date && ev.Type == eEventType.FullDay).ToList();
                    var holidays = events.Where(ev => ev.Date == SelectedDay.Date && ev.Type == eEventType.HourRange).ToList();
                    var annots = events.Where(ev => ev.Date == SelectedDay.Date && ev.Type != eEventType.HourRange && ev.Type != eEventType.FullDay).ToList();

                    vacs.Sort(_eventComparer);
                    holidays.Sort(_eventComparer);
                    annots.Sort(_eventComparer);

                    Events.AddRange(vacs);
                    Events.AddRange(holidays);
                    Events.AddRange(annots);

                    // Each calendar day is cleared and refilled in the same three-group order, so
                    // the cells match the selected-day list.
                    foreach (var day in MonthModel.Days)
                    {
                        if (day.Events.Any())
                        {
                            day.Events.ClearAll();
                        }

                        if (_agendaService.DictionaryEventsFiltered.ContainsKey(MonthModel.Date.Year))
                        {
                            var vacs2 = _agendaService.DictionaryEventsFiltered[MonthModel.Date.Year].Where(ev => ev.Date == day.Date && ev.Type == eEventType.FullDay).ToList();
                            var holidays2 = _agendaService.DictionaryEventsFiltered[MonthModel.Date.Year].Where(ev => ev.Date == day.Date && ev.Type == eEventType.HourRange).ToList();
                            var annots2 = _agendaService.DictionaryEventsFiltered[MonthModel.Date.Year].Where(ev => ev.Date == day.Date && ev.Type != eEventType.HourRange && ev.Type != eEventType.FullDay).ToList();

                            vacs2.Sort(_eventComparer);
                            holidays2.Sort(_eventComparer);
                            annots2.Sort(_eventComparer);

                            day.Events.AddRange(vacs2);
                            day.Events.AddRange(holidays2);
                            day.Events.AddRange(annots2);
                        }
                    }
                });
            }
            else
            {
                ThreadHelper.RunOnMainThread(() =>
                {
                    if(Events.Any())
                        Events.ClearAll();
                });
            }
        }
        /// <summary>
        /// This method maps the holidays from the Holidays dictionary with the anotation model
        /// </summary>
        void AddHolidaysToMonth()
        {
            // The year is read before the main-thread call, while the month filter inside reads
            // MonthModel when the call actually runs.
            var currentYear = MonthModel.Date.Year;
            if (!_agendaService.Holidays.ContainsKey(currentYear))
                return;

            ThreadHelper.RunOnMainThread(() =>
            {
                // Holidays are stored as dates per year. Only those in the displayed month reach
                // MonthModel.Holidays, which replaces the previous list.
                MonthModel.Holidays = _agendaService.Holidays[currentYear]
                    .Where(hol => hol.Month == MonthModel.Date.Month)
                    .ToList();
            });
        }

        /// <summary>
        /// Method to navigate to the FiltroAnotacionesPage
        /// </summary>
        async Task NavigateToFilterAnnotations()
        {
            // The filter page receives the displayed year.
            await Navigator.PushAsync<FiltroAnotacionesPageVM>((vm) => vm.Year = MonthModel.Date.Year);
        }

        /// <summary>
        /// Method that navigates to the RequestAnnotationPage
        /// </summary>
        async Task NavigatoToRequestAnnotation()
        {
            // Opens the request page only when the user may request full-day or hourly
            // annotations; otherwise the command does nothing.
            if (TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
            {
                _skipAddDays = true;
                await Navigator.PushAsync<RequestAnnotationPageVM>(vm =>
                {
                    // Start and end both default to the selected day, or to null when there is
                    // none.
                    vm.FechaInicio = SelectedDay?.Date;
                    vm.FechaFin = SelectedDay?.Date;
                    // Runs when the request page reports results. It merges them into the caches
                    // and redraws the month.
                    vm.OnAnnotationRequested += async (object sender, IEnumerable<ResultadoSolicitudAnotacion> annotations) =>
                    {
                        using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                        {
                            // Day results, with their holiday flags, are read only from the first
                            // returned item. With no items an empty sequence is used.
                            var forGettingHolidays = annotations.FirstOrDefault()?.ResultadosDia ?? Enumerable.Empty<ResultadoDia>();

                            // Every result with a message is shown. A failed request gets the
                            // error title, and a successful one gets an empty title.
                            foreach (var anot in annotations.Where(anot => !string.IsNullOrEmpty(anot.Mensaje)))
                            {
                                ShowAlert(anot.Mensaje, anot.SolicitudRealizada ? string.Empty : TMSettings.Textos.ERROR, TMSettings.Textos.ACEPTAR);
                            }

                            // Only successful requests are added to the cache.
                            var requestedAnnotations = annotations.Where(anot => anot.SolicitudRealizada)
                                                .Select(anot => anot.Anotacion)
                                                .ToList();

                            // Passes 31 December of the first requested annotation's start year to
                            // SplitAnnotations and maps the result to day events. With no
                            // successful requests FirstOrDefault yields default(DateTime), whose
                            // year is 1, so the date passed is 31 December of year 1.
                            var groupedByYears = Mapper.Map<List<DayEventModel>>(requestedAnnotations.SplitAnnotations(new DateTime(requestedAnnotations.Select(x => x.FechaInicio).FirstOrDefault().Year, 12, 31)));
                            
                            // Events are appended to each year's existing list, or a new year
                            // entry is created, so a request spanning two years updates both.
                            foreach (var year in groupedByYears.Select(ev => ev.Date.Year).Distinct().ToList())
                            {
                                var filteredByYear = groupedByYears.Where(ev => ev.Date.Year == year).ToList();
                                if (_agendaService.DictionaryEvents.ContainsKey(year))
                                {
                                    _agendaService.DictionaryEvents[year].AddRange(filteredByYear);
                                }
                                else
                                {
                                    _agendaService.DictionaryEvents.Add(year, filteredByYear);
                                }
                            }

                            // Only the displayed year is refiltered before redrawing; other years
                            // touched above are refiltered when ChangeDateAsync next shows them.
                            _agendaService.SetFilteredEvents(MonthModel.Date.Year);
                            AddEventsToDays();

                            if (forGettingHolidays.Any())
                            {
                                // Groups the returned day results by year and collects each year's
                                // Festivo dates.
                                foreach (var yearHoliday in forGettingHolidays.Select(res => res.Fecha.Year).Distinct().ToList())
                                {
                                    var holidays = forGettingHolidays.Where(res => res.Fecha.Year == yearHoliday && res.Festivo)
                                                                     .Select(res => res.Fecha)
                                                                     .ToList();
                                    if (holidays.Any())
                                    {
                                        // The merge drops stored dates that equal a new date, then
                                        // appends the new ones, so no date appears twice and new
                                        // dates go to the end. Stored A, B with new B, C give A,
                                        // B, C.
                                        if (_agendaService.Holidays.ContainsKey(yearHoliday))
                                        {
                                            var mixedYearHolidays = _agendaService.Holidays[yearHoliday].ToList();
                                            foreach (var hol in _agendaService.Holidays[yearHoliday].Where(hol => holidays.Contains(hol.Date)).ToList())
                                            {
                                                mixedYearHolidays.Remove(hol);
                                            }

                                            foreach (var holiday in holidays)
                                            {
                                                mixedYearHolidays.Add(holiday);
                                            }
                                            _agendaService.Holidays[yearHoliday] = mixedYearHolidays;
                                        }
                                        else
                                        {
                                            _agendaService.Holidays.Add(yearHoliday, holidays);
                                        }
                                    }
                                }
                                // Redrawn once after all years are merged, showing only the
                                // displayed month.
                                AddHolidaysToMonth();
                            }
                            // Also cleared here, so a later Init reloads normally even if no Init
                            // ran in between.
                            _skipAddDays = false;
                        }
                    };
                });
            }
        }

        /// <summary>
        /// Method that navigates to the AnnotationDetailPage
        /// </summary>
        async Task NavigateToDetailAsync(DayEventModel model)
        {
            // Returns when no annotation is selected, which ends the second call caused by
            // resetting SelectedAnnotation below.
            if (SelectedAnnotation == null)
                return;

            eTipoAnotacion? tipoAnotacion;

            // HourRange maps to IncidenciaPorHoras and FullDay to Incidencia; any other type opens
            // no detail page.
            switch (model.Type)
            {
                case eEventType.HourRange:
                    tipoAnotacion = eTipoAnotacion.IncidenciaPorHoras;
                    break;
                case eEventType.FullDay:
                    tipoAnotacion = eTipoAnotacion.Incidencia;
                    break;
                default:
                    tipoAnotacion = null;
                    break;

            }

            if (tipoAnotacion != null)
            {
                await Navigator.PushAsync<AnnotationDetailPageVM>(async vm =>
                {
                    await vm.InitAsync(model.Id, tipoAnotacion.Value, (eAplicacion)model.Aplicacion, model.Date.Year);
                    // After a deletion on the detail page, the days and holidays are redrawn from
                    // the cache.
                    vm.DeletedAnnotation += (object sender, EstadoAnotacionETempo e) =>
                     {
                         using (this.ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
                         {
                             AddEventsToDays();
                             AddHolidaysToMonth();
                         }
                     };
                });
            }

            // Clears the selection. This reruns NavigateToDetailCommand with null, which returns
            // at the guard above.
            SelectedAnnotation = null;
        }

        async Task DeleteAsync(DayEventModel @event)
        {
            // Deletion proceeds only when the delete permission is granted and the event's
            // AplicacionOrigen is not TempoMobile; otherwise the message is ignored.
            if(TMSettings.PermisosSettings.CONSULTA_VALIDACIONES_BORRAR_ANOTACIONES && @event.AplicacionOrigen != (byte)eAplicacion.TempoMobile)
            {
                // Asks for confirmation first; answering No leaves everything unchanged.
                if (await UserDialogs.Instance.ConfirmAsync(TMSettings.Textos.CONFIRMAR_ELIMINAR, TMSettings.Textos.ELIMINAR, TMSettings.Textos.SI, TMSettings.Textos.NO))
                {
                    using (UserDialogs.Instance.Loading(string.Empty))
                    {
                        eTipoAnotacion? tipoAnotacion = null;

                        // Uses the same type mapping as NavigateToDetailAsync; other types skip
                        // the server call.
                        switch (@event.Type)
                        {
                            case eEventType.HourRange:
                                tipoAnotacion = eTipoAnotacion.IncidenciaPorHoras;
                                break;
                            case eEventType.FullDay:
                                tipoAnotacion = eTipoAnotacion.Incidencia;
                                break;
                            default:
                                tipoAnotacion = null;
                                break;
                        }

                        if (tipoAnotacion != null)
                        {
                            var response = await WebClientCaller.ExecuteAction(() => _annotationsService.DeleteAnotacion(TMSettings.UsuarioSettings.ID, @event.Id, tipoAnotacion.Value, (eAplicacion)@event.Aplicacion));

                            if (response.Success && response.Result != null)
                            {
                                var estadoFinal = response.Result.Estado;
                                // An Eliminado state from the server means the annotation is gone,
                                // so it is removed from the screen and from every year of the
                                // cache.
                                if(estadoFinal == EstadoAnotacionETempo.Eliminado.Id)
                                {
                                    if (@event != null)
                                    {
                                        // Removes the first matching event from each day that has
                                        // one, and the same instance from Events.
                                        foreach (var day in MonthModel.Days)
                                        {
                                            if (day.Events.Any(ev => ev.EqualEvent(@event)))
                                            {
                                                var toRemove = day.Events.FirstOrDefault(ev => ev.EqualEvent(@event));
                                                day.Events.Remove(toRemove);
                                                Events.Remove(toRemove);
                                            }
                                        }

                                        // Matches across all years with EqualEvent and collects
                                        // them into a list first, so the dictionary lists can be
                                        // changed inside the loop.
                                        var eventsToDeleteFromDictionary = _agendaService.DictionaryEvents.SelectMany(x => x.Value).Where(ev => ev.EqualEvent(@event)).ToList();
                                        foreach (var item in eventsToDeleteFromDictionary)
                                        {
                                            var yearOfEvent = item.Date.Year;
                                            try
                                            {
                                                if (_agendaService.DictionaryEvents.ContainsKey(yearOfEvent))
                                                {
                                                    _agendaService.DictionaryEvents[yearOfEvent].Remove(item);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                CrashReport.Instance.Send(ex, "Where", "DeleteAsync1");
                                            }
                                        }

                                        // Refilters the displayed year so later redraws no longer
                                        // show the event.
                                        _agendaService.SetFilteredEvents(MonthModel.Date.Year);
                                    }
                                }
                                else
                                {
                                    // Any other state means the deletion is pending. Matches are
                                    // removed, updated with the response Id, the final state and
                                    // eTempo as application, then put back.
                                    if (@event != null)
                                    {
                                        foreach (var day in MonthModel.Days)
                                        {
                                            if (day.Events.Any(ev => ev.EqualEvent(@event)))
                                            {
                                                var toRemove = day.Events.FirstOrDefault(ev => ev.EqualEvent(@event));
                                                day.Events.Remove(toRemove);
                                                Events.Remove(toRemove);
                                            }
                                        }

                                        var eventsToDeleteFromDictionary = _agendaService.DictionaryEvents.SelectMany(x => x.Value).Where(ev => ev.EqualEvent(@event)).ToList();
                                        foreach (var item in eventsToDeleteFromDictionary)
                                        {
                                            var yearOfEvent = item.Date.Year;
                                            try
                                            {
                                                if (_agendaService.DictionaryEvents.ContainsKey(yearOfEvent))
                                                {
                                                    _agendaService.DictionaryEvents[yearOfEvent].Remove(item);
                                                }
                                            }
                                            catch(Exception ex)
                                            {
                                                CrashReport.Instance.Send(ex, "Where", "DeleteAsync2");
                                            }
                                        }

                                        eventsToDeleteFromDictionary.ForEach(ev => ev.Update(response.Result.Id, estadoFinal, (int)eAplicacion.eTempo));

                                        // Each updated event is re-added to its year and marked
                                        // pending with the returned state. It is shown again on
                                        // its day and, if it falls on the selected day, in Events.
                                        foreach (var day in eventsToDeleteFromDictionary)
                                        {
                                            _agendaService.DictionaryEvents[day.Date.Year].Add(day);
                                            day.SetEstadoPendiente(estadoFinal);

                                            var date = day.Date;
                                            MonthModel.Days.FirstOrDefault(day2 => day2.Date == date)?.Events.Add(@event);

                                            if (day.Date == SelectedDay?.Date)
                                            {
                                                Events.Add(day);
                                            }
                                        }

                                        _agendaService.SetFilteredEvents(MonthModel.Date.Year);
                                    }
                                }
                            }
                            else if (response.WebApiException != null)
                            {
                                // Unauthorized errors produce no alert; other API errors show the
                                // server message or the exception message.
                                if (!response.WebApiException.IsUnauthorized)
                                {
                                    var message = string.IsNullOrEmpty(response.WebApiException.Error?.message)
                                        ? response.WebApiException.Message
                                        : response.WebApiException.Error?.message;


                                    ShowAlert(new AlertConfig()
                                    {
                                        Message = message ?? string.Empty,
                                        Title = TMSettings.Textos.ERROR,
                                        OkText = TMSettings.Textos.ACEPTAR
                                    });
                                }
                            }
                            else if (response.NoConnectivity)
                            {
                                // NoServerConnectivity decides between the unreachable-server text
                                // and the no-internet text.
                                ShowAlert(new AlertConfig()
                                {
                                    Message = response.NoServerConnectivity ? TMSettings.Textos.SIN_CONEXION_SERVIDOR : TMSettings.Textos.SIN_CONEXION_INTERNET,
                                    Title = TMSettings.Textos.ERROR,
                                    OkText = TMSettings.Textos.ACEPTAR
                                });
                            }
                            else
                            {
                                // Any other failure is reported as a cancelled operation.
                                ShowAlert(new AlertConfig()
                                {
                                    Message = TMSettings.Textos.OPERACION_CANCELADA,
                                    Title = TMSettings.Textos.ERROR,
                                    OkText = TMSettings.Textos.ACEPTAR
                                });
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
