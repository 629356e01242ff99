/*
 * Shows a searchable list of languages. The base list class calls GetItems, which returns the
 * resources service's language list unchanged. The title and search placeholder are set again
 * before the base logic each time the page appears or resumes.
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
    public class SelectorIdiomaVM : BaseSearchListVM<Idioma>
    {
        private IRecursosService _recursosService;

        public SelectorIdiomaVM()
            : base(false, true)
        {
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
        }

        /// <summary>
        /// Override through which the base list class obtains its items.
        /// </summary>
        protected override async Task<IEnumerable<Idioma>> GetItems()
        {
            return await _recursosService.ObtenerIdiomasAsync();
        }

        public override async Task OnAppearingAsync()
        {
            Title = Textos.IDIOMA;
            SearchPlaceHolder = Textos.BUSCAR;
            await base.OnAppearingAsync();
        }

        protected override async Task OnResumeActionsAsync()
        {
            SearchPlaceHolder = Textos.BUSCAR;
            Title = Textos.IDIOMA;
            await base.OnResumeActionsAsync();
        }
    }
}
