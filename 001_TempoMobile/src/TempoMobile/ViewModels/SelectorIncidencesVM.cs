/*
 * Provides three searchable incidence selectors on one shared base. The base resolves the
 * resources service and sets the search placeholder on creation and the title and placeholder on
 * each appearance and resume. Each subclass only chooses the service call that fills the list: all
 * incidences, daily ones or hourly ones.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using FenveRix.Bootstrapping;
using Acr.UserDialogs;
using TempoMobile.Core.Models;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.ViewModels.Base;
using TempoMobile.Views;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// The constraint to Incidencia accepts IncidenciaDiaria and IncidenciaPorHoras as type
    /// arguments, so both derive from Incidencia.
    /// </summary>
    public abstract class BaseSelectorIncidencesVM<T> : BaseSearchListVM<T> where T: Incidencia
    {
        protected IRecursosService _recursosService;

        public BaseSelectorIncidencesVM()
            : base(false, true)
        {
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();

            // The placeholder is also set here so it is present before the first appearance.
            SearchPlaceHolder = Textos.BUSCAR;
        }

        public override async Task OnAppearingAsync()
        {
            Title = Textos.INCIDENCIA_SELECCIONAR;
            SearchPlaceHolder = Textos.BUSCAR;
            await base.OnAppearingAsync();
        }

        protected override async Task OnResumeActionsAsync()
        {
            SearchPlaceHolder = Textos.BUSCAR;
            Title = Textos.INCIDENCIA_SELECCIONAR;
            await base.OnResumeActionsAsync();
        }
    }

    public class SelectorIncidencesVM : BaseSelectorIncidencesVM<Incidencia>
    {
        public SelectorIncidencesVM() : base()
        {

        }

        /// <summary>
        /// Each subclass overrides only GetItems, and the base list class calls it to load the
        /// rows.
        /// </summary>
        protected override async Task<IEnumerable<Incidencia>> GetItems()
        {
            return await _recursosService.ObtenerIncidenciasAsync();
        }
    }

    public class SelectorIncidenciasDiariasVM : BaseSelectorIncidencesVM<IncidenciaDiaria>
    {
        public SelectorIncidenciasDiariasVM() : base()
        {

        }

        protected override async Task<IEnumerable<IncidenciaDiaria>> GetItems()
        {
            return await _recursosService.ObtenerIncidenciasDiariasAsync();
        }
    }

    public class SelectorIncidenciasPorHorasVM : BaseSelectorIncidencesVM<IncidenciaPorHoras>
    {
        public SelectorIncidenciasPorHorasVM() : base()
        {

        }

        protected override async Task<IEnumerable<IncidenciaPorHoras>> GetItems()
        {
            return await _recursosService.ObtenerIncidenciasPorHorasAsync();
        }
    }
}
