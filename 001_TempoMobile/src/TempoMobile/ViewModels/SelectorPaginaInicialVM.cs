/*
 * Builds the searchable list of menu options that can be chosen as the app's initial page.
 * GetItems takes the eMenuTM values marked as allowed for the initial page and orders them by the
 * attribute's Orden. It keeps only those whose required permissions pass and drops repeated names.
 * OnAppearingAsync and OnResumeActionsAsync reset the title and search placeholder from
 * TMSettings.Textos before handing off to the base list view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using FenveRix.Bootstrapping;
using TempoMobile.Core;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.ViewModels.Base;
using TempoMobile.WebClient.PCL.Extensions;
using TempoMobile.Core.Attributes;
using TempoMobile.Core.Enumerations;
using TempoMobile.Models;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels
{
    /// <summary>
    /// Vista modelo de pantalla para la gestión de selección de pagina inicial
    /// </summary>
    public class SelectorPaginaInicialVM: BaseSearchListVM<eMenuTMModel>
    {
        private IRecursosService _recursosService;

        public SelectorPaginaInicialVM(): base(allowPullToRefresh: false, lookAfterNullResultSearch: true)
        {
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            _recursosService = Bootstrapper.Container.Resolve<IRecursosService>();
        }

        protected override async Task<IEnumerable<eMenuTMModel>> GetItems()
        {
            await Task.Delay(1);
            // Each option's place in the list comes from the Orden value on its
            // AllowInitialPageMenuOptionAttribute.
            var list = EnumExtensions.GetByAttribute<eMenuTM, AllowInitialPageMenuOptionAttribute>().OrderBy(item => item.GetAttribute<AllowInitialPageMenuOptionAttribute>().Orden);
            var result = new List<eMenuTMModel>();
            foreach (var menuOption in list)
            {
                var operation = menuOption.GetAttribute<PermisoAttribute>().LogicalOperation;
                var permisos = menuOption.GetAttribute<PermisoAttribute>().Permisos;
                // The accumulator starts at the neutral value of the operation: true for And,
                // false for Or. An option with no permissions is therefore shown under And and
                // hidden under Or. With Or and permission values false then true, allow goes
                // false, false, true.
                var allow = operation.Equals(eLogicalOperation.And);
                foreach (var permiso in permisos)
                {
                    if (operation.Equals(eLogicalOperation.And))
                    {
                        // Each permission enum value is mapped through its KeySettingsAttribute
                        // key to the current value in the permission settings.
                        allow = allow && TMSettings.PermisosSettings.GetPermisoValue(permiso.GetAttribute<KeySettingsAttribute>().Key);
                    }
                    else
                    {
                        allow = allow || TMSettings.PermisosSettings.GetPermisoValue(permiso.GetAttribute<KeySettingsAttribute>().Key);
                    }
                }

                if (allow)
                {
                    var model = new eMenuTMModel(menuOption);

                    // Only the first model with a given Nombre is kept, so among duplicates the
                    // earliest in Orden order wins.
                    if (result.FirstOrDefault(mod => mod.Nombre.Equals(model.Nombre)) == null)
                    {
                        result.Add(model);
                    }
                }
            }
            return result;
        }

        public override async Task OnAppearingAsync()
        {
            Title = TMSettings.Textos.PAGINA_INICIAL_SELECCIONAR;
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            await base.OnAppearingAsync();
        }
        
        protected override async Task OnResumeActionsAsync()
        {
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            Title = TMSettings.Textos.PAGINA_INICIAL_SELECCIONAR;
            await base.OnAppearingAsync();
        }
    }
}
