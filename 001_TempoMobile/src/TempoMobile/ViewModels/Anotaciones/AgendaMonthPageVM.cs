/*
 * Drives a month calendar screen: it builds a MonthDataModel for one month, takes that year's
 * annotations and holidays from the shared IAgendaService (downloading the whole year when
 * needed), and paints up to four events per day plus the month's holidays. The two Init overloads
 * and ChangeDate choose between repainting from the service's year-keyed dictionaries and calling
 * DownloadEvents. Day selection and the new-annotation command push other pages; the request
 * page's callback merges new annotations and holiday results into those dictionaries before
 * repainting. SetFilteredEvents must run before AddEventsToDay, because AddEventsToDay reads only
 * DictionaryEventsFiltered. The flags firstTime, _skipAddEvents and _syncing decide which pass
 * reloads.
 */
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using FenveRix;
using FenveRix.Bootstrapping;
using FenveRix.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Calendar;
using TempoMobile.Calendar.Month;
using TempoMobile.Core;
using TempoMobile.Core.Extensions;
using TempoMobile.Core.Models.Calendar.Month;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;
using Textos = TempoMobile.Core.TMSettings.Textos;

namespace TempoMobile.ViewModels.Anotaciones
{
	public class AgendaMonthPageVM : TMBaseViewModel
	{
		#region Fields
		/// <summary>
		/// Guards DownloadEvents against overlapping runs. It is set at the start of a download and
		/// reset once the response has been handled.
		/// </summary>
		private bool _syncing = false;
		/// <summary>
		/// The first parameterless Init downloads the year; later calls repaint from the cached
		/// dictionaries instead.
		/// </summary>
		private bool firstTime = true;
		/// <summary>
		/// Set just before the request-annotation page is pushed. The next non-first parameterless
		/// Init then skips one repaint and clears the flag, and the page's callback also clears it
		/// once its merge is done.
		/// </summary>
		private bool _skipAddEvents = false;
		private MonthDataModel _monthModel;
		private DayDataModel _selectedDay = new DayDataModel(DateTime.Today.Date, false);
		/// <summary>
		/// Orders each day's event groups before they are cut down to four.
		/// </summary>
		private readonly MonthEventComparer _eventComparer = new MonthEventComparer();
		/// <summary>
		/// Refreshed in OnResumeActionsAsync from the two request-annotation permissions.
		/// </summary>
		private bool hasPermissionRequestAnnotations = false;
		private Command newAnnotationCommand;
		private Command filterAnnotationCommand;

		private readonly IAnotacionesService _anotacionesService;
		private IAgendaService _agendaService;
		#endregion

		#region Properties
		public bool syncing
		{
			get { return _syncing; }
			set
			{
				SetProperty(ref _syncing, value);
			}
		}
		public MonthDataModel MonthModel
		{
			get { return _monthModel; }
			set
			{
				SetProperty(ref _monthModel, value);
			}
		}
		public DayDataModel SelectedDay
		{
			get { return _selectedDay; }
			set
			{
				SetProperty(ref _selectedDay, value);
			}
		}
		public bool HasPermissionRequestAnnotations
		{
			get
			{
				return hasPermissionRequestAnnotations;
			}
			set
			{
				SetProperty(ref hasPermissionRequestAnnotations, value);
			}
		}

		/// <summary>
		/// Takes a month offset such as -1 or 1, which is passed to ChangeDate.
		/// </summary>
		public ICommand ChangeMonthCommand { get; set; }
		public ICommand ChangeYearCommand { get; set; }
		public ICommand SelectedDayCommand { get; set; }
		/// <summary>
		/// Created lazily on first read, then the same instance is returned on every later read.
		/// </summary>
		public Command FilterAnnotationsCommand
		{
			get
			{
				if (filterAnnotationCommand == null)
				{
					filterAnnotationCommand = new Command(
						async () => await NavigateToFilterAnnotations());
				}

				return filterAnnotationCommand;
			}
		}
		public Command NewAnnotationCommand
		{
			get
			{
				if (newAnnotationCommand == null)
				{
					newAnnotationCommand = new Command(
						async () => await NavigatoToRequestAnnotation());
				}

				return newAnnotationCommand;
			}
		}
		#endregion

		/// <summary>
		/// Resolves both services from the container, then builds the current month with today's
		/// cell selected. The Selected assignment needs Days to contain today's date, because
		/// FirstOrDefault would otherwise yield null.
		/// </summary>
		public AgendaMonthPageVM()
		{
			_anotacionesService = Bootstrapper.Container.Resolve<IAnotacionesService>();
			_agendaService = Bootstrapper.Container.Resolve<IAgendaService>();

			SelectedDay = new DayDataModel(DateTime.Today.Date, false);
			MonthModel = new MonthDataModel(SelectedDay.Date.Year, SelectedDay.Date.Month);

			ChangeMonthCommand = new Command<int>(async (int offset) => await ChangeDate(offset));
			ChangeYearCommand = new Command(async () => await ChangeYear());
			SelectedDayCommand = new Command<DayDataModel>(async (DayDataModel dayModel) => await DaySelectedAsync(dayModel));

			EstablecerTextosDeLaPantalla();

			MonthModel.Days.FirstOrDefault(ev => ev.Date == SelectedDay.Date).Selected = true;
		}

		/// <summary>
		/// Expects a DayDataModel; for any other argument the `as` cast gives null and the next
		/// line throws. Rebuilds the month around that day and repaints from cached data only,
		/// without downloading.
		/// </summary>
		public override void Init(object selectedDay)
		{
			SelectedDay = selectedDay as DayDataModel;
			MonthModel = new MonthDataModel(SelectedDay.Date.Year, SelectedDay.Date.Month);
			MonthModel.Days.FirstOrDefault(ev => ev.Date == SelectedDay.Date).Selected = true;

			// Refilters only when the service is currently set to a different year.
			if (_agendaService.Year != SelectedDay.Date.Year)
			{
				_agendaService.SetFilteredEvents(SelectedDay.Date.Year);
			}

			// Runs off the UI thread; AddEventsToDay and AddHolidaysToMonth move their changes to
			// the main thread themselves.
			Task.Run(async () =>
			{
				using (ShowLoading(Textos.CARGANDO_DATOS))
				{
					AddEventsToDay();
					AddHolidaysToMonth();
				}
			});
		}

		public override void Init()
		{
			int selectedYear = MonthModel.Date.Year;

			if (_agendaService.Year != selectedYear)
			{
				_agendaService.SetFilteredEvents(selectedYear);
			}

			Task.Run(async () =>
			{
				// firstTime is cleared only after this branch finishes, so a second Init arriving
				// during the download still sees true.
				if (firstTime)
				{
					await DownloadEvents();
				}
				else
				{
					if (!_skipAddEvents)
					{
						using (ShowLoading(Textos.CARGANDO_DATOS))
						{
							AddEventsToDay();
							AddHolidaysToMonth();
						}
					}
					else
					{
						// The skip applies once; the flag is consumed here so the following Init
						// repaints again.
						_skipAddEvents = false;
					}
				}
				firstTime = false;
			});
		}

		#region METODOS PRIVADOS
		protected override async Task OnResumeActionsAsync()
		{
			await Task.Delay(0);

			EstablecerTextosDeLaPantalla();
			// Requests are allowed if either the full-day or the by-hours permission is set.
			HasPermissionRequestAnnotations = TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS;
		}

		/// <summary>
		/// AddMonths also rolls the year, e.g. December 2023 with offset 1 gives January 2024. If
		/// that year is already in DictionaryEvents it is refiltered and painted; otherwise
		/// DownloadEvents fetches it.
		/// </summary>
		private async Task ChangeDate(int offset)
		{
			var newDate = MonthModel.Date.AddMonths(offset);
			MonthModel = new MonthDataModel(newDate.Year, newDate.Month);

			if (_agendaService.DictionaryEvents.ContainsKey(MonthModel.Date.Year))
			{
				using (ShowLoading(Textos.CARGANDO_DATOS))
				{
					_agendaService.SetFilteredEvents(MonthModel.Date.Year);
					AddEventsToDay();
					AddHolidaysToMonth();
				}
			}
			else
			{
				await DownloadEvents();
			}
		}
		/// <summary>
		/// The year page is initialised with the displayed month's date. StartTime is set on the
		/// shared service just before the push.
		/// </summary>
		private async Task ChangeYear()
		{
			SkipNextBaseDataUpdateOnResume = true;
			_agendaService.StartTime = DateTime.Now;
			await Navigator.PushAsync<AgendaYearPageVM>(async (vm) => await vm.Init(MonthModel.Date));
		}
		/// <summary>
		/// A day that already has events, or a user holding neither request permission, opens the
		/// compact month page. Otherwise the request page opens with that day as both start and end
		/// date.
		/// </summary>
		private async Task DaySelectedAsync(DayDataModel dayModel)
		{
			SkipNextBaseDataUpdateOnResume = true;
			SelectedDay = dayModel;

			if (dayModel.Events.Any() || (!TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA && !TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS))
			{
				await Navigator.PushAsync<AgendaCompactMonthPageVM>((vm) => vm.Init(dayModel));
			}
			else if (TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
			{
				_skipAddEvents = true;
				await Navigator.PushAsync<RequestAnnotationPageVM>(vm =>
				{
					vm.FechaInicio = dayModel.Date;
					vm.FechaFin = dayModel.Date;
					vm.OnAnnotationRequested += async (sender, annotations) =>
					{
						using (ShowLoading(Textos.CARGANDO_DATOS))
						{
							// Holiday results are read only from the first answer; with no answers
							// the sequence is empty.
							IEnumerable<ResultadoDia> results = annotations.FirstOrDefault()?.ResultadosDia ?? Enumerable.Empty<ResultadoDia>();
							// Every non-empty message is shown. Successful requests get an empty
							// title and failed ones the error title.
							foreach (ResultadoSolicitudAnotacion anot in annotations.Where(anot => !string.IsNullOrEmpty(anot.Mensaje)))
							{
								ShowAlert(anot.Mensaje, anot.SolicitudRealizada ? string.Empty : Textos.ERROR, Textos.ACEPTAR);
							}
							List<IAnotacion> secuenceAnnotation = annotations
								.Where(anot => anot.SolicitudRealizada)
								.Select(anot => anot.Anotacion).ToList();
							// With no successful request, first is default(DateTime), so the split
							// limit falls in year 1 and no events come out. Otherwise, e.g. a
							// start of 10 March 2024 splits the annotations up to 31 December
							// 2024.
							DateTime first = secuenceAnnotation.Select(x => x.FechaInicio).FirstOrDefault();
							List<DayEventModel> secuenceEvents = Mapper.Map<List<DayEventModel>>(secuenceAnnotation.SplitAnnotations(new DateTime(first.Year, 12, 31)));

							// The year's events are appended to an existing list, or stored as a
							// new entry when that year is absent.
							foreach (int year in secuenceEvents.Select(ev => ev.Date.Year).Distinct().ToList())
							{
								List<DayEventModel> events = secuenceEvents.Where(ev => ev.Date.Year == year).ToList();
								if (_agendaService.DictionaryEvents.ContainsKey(year))
								{
									_agendaService.DictionaryEvents[year].AddRange(events);
								}
								else
								{
									_agendaService.DictionaryEvents.Add(year, events);
								}
							}
							// Refilters for the displayed year, so events merged into other years
							// only appear after navigating there.
							_agendaService.SetFilteredEvents(MonthModel.Date.Year);
							AddEventsToDay();

							if (results.Any())
							{
								// For each year, only dates flagged Festivo are merged. Existing
								// entries with the same date are removed and the new dates
								// appended. E.g. existing [1 Jan, 1 May] plus new [1 May, 15 Aug]
								// gives [1 Jan, 1 May, 15 Aug]. Non-holiday results never remove
								// an existing holiday.
								foreach (int yearHoliday in results.Select(res => res.Fecha.Year).Distinct().ToList())
								{
									List<DateTime> holidays = results
									.Where(res => res.Fecha.Year == yearHoliday && res.Festivo)
									.Select(res => res.Fecha).ToList();
									if (holidays.Any())
									{
										if (_agendaService.Holidays.ContainsKey(yearHoliday))
										{
											List<DateTime> tmpHolidays = _agendaService.Holidays[yearHoliday].ToList();
											foreach (DateTime hol in _agendaService.Holidays[yearHoliday].Where(hol => holidays.Contains(hol.Date)).ToList())
											{
												tmpHolidays.Remove(hol);
											}
											foreach (DateTime hol in holidays)
											{
												tmpHolidays.Add(hol);
											}
											// Stores the rebuilt list in place of the old one
											// rather than editing the old list.
											_agendaService.Holidays[yearHoliday] = tmpHolidays;
										}
										else
										{
											_agendaService.Holidays.Add(yearHoliday, holidays);
										}
									}
								}
								AddHolidaysToMonth();
							}
							_skipAddEvents = false;
						}
					};
				});
			}
		}

		/// <summary>
		/// Fetches the current user's annotations for the whole year of the displayed month, from
		/// InicioDeAnyo to FinalDeAnyo. The chronometer laps only time each step.
		/// </summary>
		private async Task DownloadEvents()
		{
			using (var chronometer = new Chronometer(true))
			{
				// Returns silently while another download is running.
				if (syncing) return;
				syncing = true;
				using (ShowLoading(Textos.CARGANDO_DATOS))
				{
					WebClientResult<WebClient.PCL.Models.GetAnnotationsResponse> response =
						await WebClientCaller.ExecuteAction(
							() => _anotacionesService.GetAnotaciones(
								TMSettings.UsuarioSettings.ID,
								MonthModel.Date.InicioDeAnyo(),
								MonthModel.Date.FinalDeAnyo()));
					chronometer.Lap("response");
					if (response.Success && response.Result != null)
					{
						if (response.Result.Annotations != null)
						{
							List<WebClient.PCL.Models.IAnotacion> o_annotations = response.Result.Annotations.ToList();
							chronometer.Lap("splittedAnnotations");
							List<DayEventModel> events = Mapper.Map<List<DayEventModel>>(o_annotations);
							chronometer.Lap("events");
							// For a cached year, only events dated in that year replace the old
							// list. For a new year, every mapped event is stored under it
							// unfiltered.
							if (_agendaService.DictionaryEvents.ContainsKey(MonthModel.Date.Year))
							{
								List<DayEventModel> eventsInYear = events.Where(ev => ev.Date.Year == MonthModel.Date.Year).ToList();
								chronometer.Lap("eventsInYear");
								_agendaService.DictionaryEvents[MonthModel.Date.Year].Clear();
								chronometer.Lap("Clear");
								_agendaService.DictionaryEvents[MonthModel.Date.Year] = eventsInYear;
								chronometer.Lap("Add");
							}
							else
							{
								_agendaService.DictionaryEvents.Add(MonthModel.Date.Year, events);
								chronometer.Lap("Add");
							}
							_agendaService.SetFilteredEvents(MonthModel.Date.Year);
							chronometer.Lap("SetFilteredEvents");
							AddEventsToDay();
							chronometer.Lap("AddEventsToDay");
						}
						if (response.Result.ResultadosDia != null)
						{
							// Holidays are stored only when the year has none yet; an existing
							// list is left as is. The month is still repainted either way.
							if (!_agendaService.Holidays.ContainsKey(MonthModel.Date.Year))
							{
								List<DateTime> holidays = response.Result.ResultadosDia.Where(res => res.Festivo).Select(res => res.Fecha).ToList();
								if (holidays.Any())
								{
									_agendaService.Holidays.Add(MonthModel.Date.Year, holidays);
								}
							}
							AddHolidaysToMonth();
						}
					}
					else if (response.WebApiException != null && !response.WebApiException.IsUnauthorized)
					{
						string msg = string.IsNullOrEmpty(response.WebApiException.Error?.message) ? response.WebApiException.Message : response.WebApiException.Error?.message;
						AlertConfig dialogConfig = new AlertConfig
						{
							Message = msg ?? string.Empty,
							Title = Textos.ERROR,
							OkText = Textos.ACEPTAR
						};
						ShowAlert(dialogConfig);
					}
					else if (response.NoConnectivity)
					{
						AlertConfig dialogConfig = new AlertConfig
						{
							Message = response.NoServerConnectivity ? Textos.SIN_CONEXION_SERVIDOR : Textos.SIN_CONEXION_INTERNET,
							Title = Textos.ERROR,
							OkText = Textos.ACEPTAR
						};
						ShowAlert(dialogConfig);
					}

					// Reset only on this path; an exception thrown above would leave syncing true
					// and block later downloads.
					syncing = false;
				}
			}
		}

		/// <summary>
		/// If the filtered dictionary has no entry for the year, the method returns and leaves the
		/// painted events untouched. Otherwise each day is cleared and refilled with at most four
		/// events: hour-range first, then full-day, then the rest, each group sorted by the
		/// comparer. E.g. three hour-range and two full-day events show as the three hour-range and
		/// one full-day.
		/// </summary>
		private void AddEventsToDay()
		{
			int year = MonthModel.Date.Year;
			if (!_agendaService.DictionaryEventsFiltered.ContainsKey(year)) return;
			List<DayEventModel> events = _agendaService.DictionaryEventsFiltered[MonthModel.Date.Year];

			if (events != null && events.Any())
			{
				ThreadHelper.RunOnMainThread(() =>
				{
					foreach (DayDataModel day in MonthModel.Days)
					{
						if (day.Events.Any())
						{
							day.Events.ClearAll();
						}
						// Compares by date part only, so an event's time of day does not affect
						// which cell it lands in.
						List<DayEventModel> eventsToAddTimes = events.Where(ev => ev.Date.Date == day.Date && ev.Type == eEventType.HourRange).ToList();
						List<DayEventModel> eventsToAddIncidencias = events.Where(ev => ev.Date.Date == day.Date && ev.Type == eEventType.FullDay).ToList();
						List<DayEventModel> eventsToAddOthers = events.Where(ev => ev.Date.Date == day.Date && ev.Type != eEventType.FullDay && ev.Type != eEventType.HourRange).ToList();

						eventsToAddTimes.Sort(_eventComparer);
						eventsToAddIncidencias.Sort(_eventComparer);
						eventsToAddOthers.Sort(_eventComparer);

						List<DayEventModel> eventsToAdd = new List<DayEventModel>();
						eventsToAdd.AddRange(eventsToAddTimes);
						eventsToAdd.AddRange(eventsToAddIncidencias);
						eventsToAdd.AddRange(eventsToAddOthers);

						day.Events.AddRange(eventsToAdd.Take(4).ToList());
					}
				});
			}
			else
			{
				// A present but empty or null list clears every day's events.
				ThreadHelper.RunOnMainThread(() =>
				{
					foreach (DayDataModel day in MonthModel.Days)
					{
						if (day.Events.Any())
						{
							day.Events.ClearAll();
						}
					}
				});
			}
		}
		/// <summary>
		/// Keeps only the year's holidays in the displayed month. When the year has no entry, the
		/// previously shown holidays remain.
		/// </summary>
		private void AddHolidaysToMonth()
		{
			int year = MonthModel.Date.Year;
			if (!_agendaService.Holidays.ContainsKey(year)) return;
			ThreadHelper.RunOnMainThread(() =>
			{
				MonthModel.Holidays = _agendaService.Holidays[year]
								.Where(hol => hol.Month == MonthModel.Date.Month)
								.ToList();
			});
		}
		private async Task NavigateToFilterAnnotations()
		{
			// The filter page receives the displayed year.
			await Navigator.PushAsync<FiltroAnotacionesPageVM>((vm) =>
			{
				vm.Year = MonthModel.Date.Year;
			});
		}
		/// <summary>
		/// Same request flow and merge as for an empty selected day, but no dates are prefilled; it
		/// does nothing unless a request permission is set.
		/// </summary>
		private async Task NavigatoToRequestAnnotation()
		{
			if (TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA || TMSettings.PermisosSettings.SOLICITAR_ANOTACION_INCIDENCIA_POR_HORAS)
			{
				_skipAddEvents = true;
				await Navigator.PushAsync<RequestAnnotationPageVM>(vm =>
				{
					vm.OnAnnotationRequested += async (sender, annotations) =>
					{
						using (ShowLoading(Textos.CARGANDO_DATOS))
						{
							IEnumerable<ResultadoDia> results = annotations.FirstOrDefault()?.ResultadosDia ?? Enumerable.Empty<ResultadoDia>();
							foreach (ResultadoSolicitudAnotacion anot in annotations.Where(anot => !string.IsNullOrEmpty(anot.Mensaje)))
							{
								ShowAlert(anot.Mensaje, anot.SolicitudRealizada ? string.Empty : Textos.ERROR, Textos.ACEPTAR);
							}
							List<IAnotacion> secuenceAnnotation = annotations
								.Where(anot => anot.SolicitudRealizada)
								.Select(anot => anot.Anotacion).ToList();
							DateTime first = secuenceAnnotation.Select(x => x.FechaInicio).FirstOrDefault();
							List<DayEventModel> secuenceEvents = Mapper.Map<List<DayEventModel>>(secuenceAnnotation.SplitAnnotations(new DateTime(first.Year, 12, 31)));

							foreach (int year in secuenceEvents.Select(ev => ev.Date.Year).Distinct().ToList())
							{
								List<DayEventModel> events = secuenceEvents.Where(ev => ev.Date.Year == year).ToList();
								if (_agendaService.DictionaryEvents.ContainsKey(year))
								{
									_agendaService.DictionaryEvents[year].AddRange(events);
								}
								else
								{
									_agendaService.DictionaryEvents.Add(year, events);
								}
							}
							_agendaService.SetFilteredEvents(MonthModel.Date.Year);
							AddEventsToDay();

							if (results.Any())
							{
								foreach (int yearHoliday in results.Select(res => res.Fecha.Year).Distinct().ToList())
								{
									List<DateTime> holidays = results
									.Where(res => res.Fecha.Year == yearHoliday && res.Festivo)
									.Select(res => res.Fecha).ToList();
									if (holidays.Any())
									{
										if (_agendaService.Holidays.ContainsKey(yearHoliday))
										{
											List<DateTime> tmpHolidays = _agendaService.Holidays[yearHoliday].ToList();
											foreach (DateTime hol in _agendaService.Holidays[yearHoliday].Where(hol => holidays.Contains(hol.Date)).ToList())
											{
												tmpHolidays.Remove(hol);
											}
											foreach (DateTime hol in holidays)
											{
												tmpHolidays.Add(hol);
											}
											_agendaService.Holidays[yearHoliday] = tmpHolidays;
										}
										else
										{
											_agendaService.Holidays.Add(yearHoliday, holidays);
										}
									}
								}
								AddHolidaysToMonth();
							}
							_skipAddEvents = false;
						}
					};
				});
			}
		}
		#endregion

		#region OTROS METODOS
		/// <summary>
		/// Called from the constructor and again on resume, so the title follows the current text
		/// settings.
		/// </summary>
		private void EstablecerTextosDeLaPantalla()
		{
			Title = Textos.AGENDA;
		}
		#endregion
	}
}
