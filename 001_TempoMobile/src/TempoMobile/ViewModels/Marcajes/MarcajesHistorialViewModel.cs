/*
 * Shows a user's history of marcajes, grouped by day, with the newest day first, and loads older
 * days on demand. LoadMarcajes asks IMarcajesService for a block of Marcaje records starting at
 * DateFilter, or at the day before the oldest day already shown. It maps them to MarcajeModel,
 * fills in incidencias and tareas from IRecursosService, groups them with MarcajesHelper and
 * appends the groups to ListGroupedMarcajes. Closing the date filter after changing the day clears
 * the list and restarts from page 1. ExecuteAction with a DateTime refreshes a single day in
 * place. Item taps arrive through MessagingCenter only between appearing and disappearing.
 */
using Acr.UserDialogs;
using Autofac;
using AutoMapper;
using FenveRix.Bootstrapping;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.Helpers;
using TempoMobile.Models.Marcajes;
using TempoMobile.ViewModels.Base;
using TempoMobile.Views.Base;
using TempoMobile.WebClient.PCL.Models;
using Xamarin.Forms;

namespace TempoMobile.ViewModels.Marcajes
{
    public class MarcajesHistorialViewModel : TMBaseViewModel
    {
        public const int PAGED_STEP = 5;

        private IMarcajesService _marcajesService;
        private IRecursosService _recursosService;
        private ObservableCollection<GroupedMarcaje> _listGroupedMarcajes;
        /// <summary>
        /// Only ever compared with 1. Any value above 1 means the next load continues from the
        /// oldest day already in the list instead of from DateFilter.
        /// </summary>
        private int _page = 1;
        private bool _showFilter;
        private DateTime _dateFilter;
        /// <summary>
        /// Holds the filter day from before the last DateFilter assignment, so ShowFilter can tell
        /// whether the day changed while the filter was open.
        /// </summary>
        private DateTime _oldDateFilter;
        private string _sinMarcajesText;
        private bool _sinMarcajes;
        private bool _updatingList;
        private bool _visibleMarcajeManual;

        #region Commands
        public ICommand LoadMarcajesCommand { get; set; }

        public ICommand ShowDateFilterCommand { get; set; }

        public ICommand NavigateToMarcajeManualCommand { get; set; }

        #endregion

        #region Properties
        public DateTime DateFilter
        {
            get => _dateFilter;
            set
            {
                // Saved before SetProperty so the previous day survives. For example, moving the
                // filter from day 10 to day 5 leaves old = 10 and new = 5, and closing the filter
                // then reloads.
                _oldDateFilter = _dateFilter;
                SetProperty(ref _dateFilter, value);
            }
        }

        public bool UpdatingList
        {
            get => _updatingList;
            set => SetProperty(ref _updatingList, value);
        }

        public ObservableCollection<GroupedMarcaje> ListGroupedMarcajes
        {
            // Created on first read, so Clear, Add and Any never hit a null collection.
            get => _listGroupedMarcajes ?? (_listGroupedMarcajes = new ObservableCollection<GroupedMarcaje>());
            set => SetProperty(ref _listGroupedMarcajes, value);
        }

        public bool ShowFilter
        {
            get => _showFilter;
            set
            {
                SetProperty(ref _showFilter, value);
                // Reloads only when the filter is being hidden and the day actually changed.
                // Syncing _oldDateFilter first stops a second close without changes from reloading
                // again. Clearing the list and resetting _page makes LoadMarcajes start from the
                // new DateFilter.
                if (!_showFilter && _oldDateFilter.Date != _dateFilter.Date)
                {
                    _oldDateFilter = _dateFilter.Date;
                    ListGroupedMarcajes.Clear();
                    _page = 1;
                    LoadMarcajes();
                }
            }
        }

        public string SinMarcajesText
        {
            get => _sinMarcajesText;
            set => SetProperty(ref _sinMarcajesText, value);
        }

        public bool SinMarcajes
        {
            get => _sinMarcajes;
            // Set only from the code, after each load or day refresh, from whether any group is
            // left in the list.
            private set => SetProperty(ref _sinMarcajes, value);
        }

        public bool VisibleMarcajeManual
        {
            get => _visibleMarcajeManual;
            set => SetProperty(ref _visibleMarcajeManual, value);
        }

        #endregion

        #region Constructors
        public MarcajesHistorialViewModel() : base(true)
        {
            _marcajesService = Bootstrapper.Container.Resolve<IMarcajesService>();
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();

            // The setter copies the previous value, DateTime.MinValue, into _oldDateFilter. The
            // next line aligns both, so the first close of the filter does not count as a change.
            DateFilter = DateTime.Today.Date;
            _oldDateFilter = DateTime.Today.Date;

            LoadMarcajesCommand = new Command(LoadMarcajes);
            NavigateToMarcajeManualCommand = new Command(NavigateToMarcajeManual);
            ShowDateFilterCommand = new Command(() =>
            {
                // Toggling through the property runs the setter's reload check each time the
                // filter closes.
                ShowFilter = !ShowFilter;
            });
        }
        #endregion

        #region OVERRIDE FUNCTIONS
        public override async Task OnAppearingAsync()
        {
            VisibleMarcajeManual = TMSettings.PermisosSettings.MARCAJE_MANUAL;
            await base.OnAppearingAsync();
            EstablecerTextosDeLaPantalla();
            // _page and the list are not reset here. Appearing again therefore continues from the
            // oldest loaded day rather than reloading from DateFilter.
            LoadMarcajes();
            // Paired with the Unsubscribe in OnDisappearingAsync, so taps are handled only while
            // the page is visible and no duplicate handlers build up.
            MessagingCenter.Subscribe<MarcajeModel>(this, "MarcajeModel", marcaje => NavigateToSelectedItem(marcaje));
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            MessagingCenter.Unsubscribe<MarcajeModel>(this, "MarcajeModel");
        }

        protected override async Task OnResumeActionsAsync()
        {
            EstablecerTextosDeLaPantalla();
            await Task.CompletedTask;
        }

        public override async Task ExecuteAction(params object[] args)
        {
            // Only a DateTime in the first argument triggers a refresh. Any other arguments are
            // ignored.
            if (args != null && args.Length > 0 && args[0] is DateTime)
            {
                UpdateDayList((DateTime)args[0]);
            }

            await Task.CompletedTask;
        }

        #endregion

        #region Private Methods
        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.HISTORIAL;
            SinMarcajesText = TMSettings.Textos.SIN_MARCAJES;
        }

        /// <summary>
        /// async void, so callers and commands do not wait for it. Each call appends one more block
        /// of older days to the list.
        /// </summary>
        private async void LoadMarcajes()
        {
            DateTime fechaInicio;

            var usuarioConectado = TMSettings.UsuarioSettings.ID;

            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {

                if (_page == 1 || !ListGroupedMarcajes.Any())
                {
                    fechaInicio = DateFilter;
                }
                else
                {
                    // Later pages start the day before the oldest loaded group. If the oldest
                    // group is day 12, the request starts at day 11, so days already shown are not
                    // fetched again.
                    fechaInicio = ListGroupedMarcajes.Select(marcaje => marcaje.Fecha).Min().AddDays(-1);
                }

                WebClientResult<List<Marcaje>> webClientResponse = await WebClientCaller.ExecuteAction(() => _marcajesService.ObtenerListaMarcajesPaginado(usuarioConectado, fechaInicio));

                if (webClientResponse.Success)
                {
                    List<Marcaje> listaMarcajes = webClientResponse.Result;
                    // An empty response still advances _page here and again after the branch.
                    // Nothing is added to the list.
                    if (!listaMarcajes.Any())
                    {
                        _page++;
                    }
                    else
                    {
                        // hacer llamada al recurso de Tempo para obtener las incidencias asociadas a los marcajes
                        var listaMarcajesModel = Mapper.Map<List<MarcajeModel>>(listaMarcajes);

                        // Runs before grouping, so the groups hold the resolved incidencia and
                        // tarea objects.
                        await RegenerateIncidenciasYTareas(listaMarcajesModel);

                        var visibleMarcajeManual = TMSettings.PermisosSettings.MARCAJE_MANUAL;

                        // Groups go at the end, which keeps newest-first order as long as each
                        // block is older than the days already loaded.
                        foreach (var assist in MarcajesHelper.SetupListaMarcajes(listaMarcajesModel, visibleMarcajeManual))
                        {
                            ListGroupedMarcajes.Add(assist);
                        }
                    }

                    SinMarcajes = !ListGroupedMarcajes.Any();

                    _page++;
                }
                else
                {
                    // On failure the list and _page stay as they were, so the next call retries
                    // the same start day.
                    AlertConfig alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                        OkText = TMSettings.Textos.ACEPTAR,
                        Title = TMSettings.Textos.ERROR
                    };

                    ShowAlert(alertConfig);
                }
            }
        }

        /// <summary>
        /// Refreshes one day by querying with the same day as start and end. It then removes,
        /// replaces or inserts that day's group. UpdatingList stays true while this runs.
        /// </summary>
        private async void UpdateDayList(DateTime fecha)
        {
            UpdatingList = true;

            var usuarioConectado = TMSettings.UsuarioSettings.ID;

            using (ShowLoading(TMSettings.Textos.CARGANDO_DATOS))
            {
                WebClientResult<List<Marcaje>> webClientResponse = await WebClientCaller.ExecuteAction(() => _marcajesService.GetListaMarcajesHistorico(usuarioConectado, fecha, fecha));

                if (webClientResponse.Success)
                {
                    List<Marcaje> listaMarcajes = webClientResponse.Result;
                    if (!listaMarcajes.Any())
                    {
                        // The day no longer has marcajes, so its group, if present, is dropped
                        // from the list.
                        var emptyDayItem = ListGroupedMarcajes.FirstOrDefault(item => item.Fecha.Date == fecha.Date);
                        if (emptyDayItem != null)
                        {
                            ListGroupedMarcajes.Remove(emptyDayItem);
                        }
                        _page++;
                    }
                    else
                    {
                        // hacer llamada al recurso de Tempo para obtener las incidencias asociadas a los marcajes
                        var listaMarcajesModel = Mapper.Map<List<MarcajeModel>>(listaMarcajes);

                        await RegenerateIncidenciasYTareas(listaMarcajesModel);

                        var visibleMarcajeManual = TMSettings.PermisosSettings.MARCAJE_MANUAL;

                        ObservableCollection<GroupedMarcaje> listaAgrupada = MarcajesHelper.SetupListaMarcajes(listaMarcajesModel, visibleMarcajeManual);

                        // Only the first group is used, since the query covers a single day.
                        if (listaAgrupada.Any())
                        {
                            var sameDayItem = ListGroupedMarcajes.Where(item => item.Fecha.Date == fecha.Date).FirstOrDefault();

                            if (sameDayItem != null)
                            {
                                // Replacing at the same index keeps the day's position in the
                                // newest-first order.
                                var index = ListGroupedMarcajes.IndexOf(sameDayItem);
                                ListGroupedMarcajes.Remove(sameDayItem);
                                ListGroupedMarcajes.Insert(index, listaAgrupada.ElementAt(0));
                            }
                            else
                            {
                                // The first group older than the refreshed day marks where it
                                // belongs. With days 15, 12 and 10 listed, refreshing day 13 finds
                                // day 12 at index 1 and inserts there, giving 15, 13, 12, 10. If
                                // no older day exists, the group is appended.
                                var higherDayItem = ListGroupedMarcajes.Where(item => item.Fecha < listaAgrupada.ElementAt(0).Fecha).FirstOrDefault();
                                if (higherDayItem != null)
                                {
                                    var index = ListGroupedMarcajes.IndexOf(higherDayItem);
                                    ListGroupedMarcajes.Insert(index, listaAgrupada.ElementAt(0));
                                }
                                else
                                {
                                    ListGroupedMarcajes.Add(listaAgrupada.ElementAt(0));
                                }
                            }
                        }
                    }

                    SinMarcajes = !ListGroupedMarcajes.Any();

                    _page++;
                }
                else
                {
                    AlertConfig alertConfig = new AlertConfig
                    {
                        Message = TMSettings.Textos.SIN_CONEXION_SERVIDOR,
                        OkText = TMSettings.Textos.ACEPTAR,
                        Title = TMSettings.Textos.ERROR
                    };

                    ShowAlert(alertConfig);
                }
            }
            UpdatingList = false;
        }

        private async void NavigateToSelectedItem(object obj)
        {
            // Set on every tap, even when obj is not a MarcajeModel or no navigation follows.
            SkipNextBaseDataUpdateOnResume = true;
            if (obj is MarcajeModel)
            {
                MarcajeModel model = (MarcajeModel)obj;

                // Normal cells open the editor. Cells flagged MostrarMarcajeManual open manual
                // entry for that cell's day. Any other cell does nothing.
                if (model.TipoCeldaMarcaje == eTipoCeldaMarcaje.Normal)
                {
                    // si es marcaje editable, lanzamos la edición de dicho marcaje
                    await Navigator.PushAsync<MarcajesEdicionViewModel>(vm => vm.InitParameters(model));
                }
                else if(model.MostrarMarcajeManual)
                {
                    // si es la fila que contiene el elemento para marcaje manual, lanzamos el componente de marcaje manual
                    await Navigator.PushAsync<MarcajesManualVM>(vm => vm.Fecha = model.Fecha.Date);
                }
            }
        }

        private async void NavigateToMarcajeManual()
        {
            await Navigator.PushAsync<MarcajesManualVM>();
        }

        /// <summary>
        /// Works by changing the MarcajeModel objects themselves. Select returns the same
        /// instances, so reassigning the local list does not affect the caller, but the caller
        /// still sees the filled-in values. Each catalog is fetched only when at least one marcaje
        /// needs it.
        /// </summary>
        private async Task RegenerateIncidenciasYTareas(List<MarcajeModel> listaMarcajesModel)
        {
            // Deferred queries, evaluated by the Any checks below.
            var listaIncIds = listaMarcajesModel.Where(marcaje => marcaje.IncidenciaId.HasValue);
            var listaTareasCIs = listaMarcajesModel.Where(marcaje => marcaje.Tarea != null).Select(marcaje => marcaje.Tarea.Id);

            if (listaIncIds.Any())
            {
                var incidencias = await _recursosService.ObtenerIncidenciasAsync();
                listaMarcajesModel = listaMarcajesModel.Select(marcaje =>
                {
                    if (marcaje.IncidenciaId.HasValue)
                    {
                        var incidencia = incidencias.FirstOrDefault(inc => inc.Id == marcaje.IncidenciaId);

                        if (incidencia != null)
                        {
                            // A marcaje whose IncidenciaId has no match in the catalog keeps its
                            // current Incidencia.
                            marcaje.Incidencia = incidencia;
                        }
                    }

                    return marcaje;
                }).ToList();
            }

            if (listaTareasCIs.Any())
            {
                var tareas = await _recursosService.ObtenerTareasAsync();
                listaMarcajesModel = listaMarcajesModel.Select(marcaje =>
                {
                    if (marcaje.Tarea != null)
                    {
                        // The Tarea is swapped for the catalog instance with the same Id.
                        // Unmatched tareas keep the object that came from mapping.
                        var tarea = tareas.FirstOrDefault(tar => tar.Id == marcaje.Tarea.Id);

                        if (tarea != null)
                        {
                            marcaje.Tarea = tarea;
                        }
                    }

                    return marcaje;
                }).ToList();
            }
        }
        #endregion
    }
}
