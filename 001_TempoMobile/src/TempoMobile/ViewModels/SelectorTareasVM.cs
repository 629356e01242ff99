/*
 * Supplies the searchable list of tasks to pick from, fetched through the resources service that
 * the constructor resolves from the application container. OnAppearingAsync and
 * OnResumeActionsAsync reset the title and search placeholder from TMSettings.Textos before
 * deferring to the base list view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.ViewModels.Base;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.Core.Models;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Vista modelo de pantalla para la gestión de selección de tareas
    /// </summary>
    public class SelectorTareasVM: BaseSearchListVM<Tarea>
    {
        private IRecursosService _recursosService;

        public SelectorTareasVM(): base(allowPullToRefresh: false, lookAfterNullResultSearch: true)
        {
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
        }

        protected override async Task<IEnumerable<Tarea>> GetItems() 
        { 
            // The list is whatever ObtenerTareasAsync returns, with no filtering or ordering
            // applied here.
            return await _recursosService.ObtenerTareasAsync();
        }

        public override async Task OnAppearingAsync()
        {
            Title = TMSettings.Textos.TAREA_SELECCIONAR;
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            await base.OnAppearingAsync();
        }
        
        protected override async Task OnResumeActionsAsync()
        {
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            Title = TMSettings.Textos.TAREA_SELECCIONAR;
            await base.OnResumeActionsAsync();
        }
    }
}
