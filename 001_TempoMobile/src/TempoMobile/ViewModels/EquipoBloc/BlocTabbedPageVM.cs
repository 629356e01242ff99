/*
 * Bloc list in a tabbed layout that requests people through GetBloc and marks them as not part of
 * the team. The constructor sets the screen texts and resume sets them again. Selecting a person
 * while the page is shown maps it to a PersonaDetalle and passes it to PersonPageVM through
 * InitParameters.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core;
using TempoMobile.Models.Equipo;
using Persona = TempoMobile.Models.Equipo.Persona;
using PersonaDetalle = TempoMobile.Models.Equipo.PersonaDetalle;
using TempoMobile.WebClient.PCL.Models;
using AutoMapper;

namespace TempoMobile.ViewModels.EquipoBloc
{

    public class BlocTabbedPageVM : BaseEquipoPageVM<Persona>
    {

        #region Constructores
        public BlocTabbedPageVM()
        {
            SearchText = String.Empty;
            EstablecerTextosDeLaPantalla();
        }
        #endregion

        #region Propiedades

        protected override bool IsEquipoPage
        {
            get { return false; }
        }

        #endregion

        #region Metodos Ciclo de Vida

        public override async Task OnAppearingAsync()
        {
            await base.OnAppearingAsync();
            // Attached after the base appearing logic and detached on disappearing, so the handler
            // is subscribed only while the page is visible.
            OnSelectedItem += EquipoPageVM_OnSelectedItem;
        }

        public override async Task OnDisappearingAsync()
        {
            await base.OnDisappearingAsync();
            OnSelectedItem -= EquipoPageVM_OnSelectedItem;
        }

        /// <summary>
        /// Overrides the base resume reload: only the texts are refreshed, and the current list
        /// stays as loaded.
        /// </summary>
        protected override async Task OnResumeActionsAsync()
        {
            await Task.Delay(0);
            EstablecerTextosDeLaPantalla();
        }
        #endregion

        #region Metodos y funciones

        protected override async Task<ListaPersonasResponse> GetResponse(int usuarioID, int estado, string textFilter, PagedCriteria criteria)
        {
            return await _equipoService.GetBloc(usuarioID, estado, textFilter, criteria);
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.BLOC;
            SearchPlaceHolder = TMSettings.Textos.BUSCAR;
            AllPersonsTabLabel = TMSettings.Textos.EQUIPO_TODOS;
            PresentPersonsTabLabel = TMSettings.Textos.EQUIPO_PRESENTES;
            AbsentPersonsTabLabel = TMSettings.Textos.EQUIPO_AUSENTES;
            LabelSinPersonas = TMSettings.Textos.SIN_PERSONAS_FILTRO;
        }
        #endregion

        #region Eventos

        private async void EquipoPageVM_OnSelectedItem(object sender, Persona e)
        {
            if (e != null)
            {
                // Set before the push, so that returning from the detail page skips one reload of
                // this list.
                _skipRefreshData = true;
                var persDetalle = Mapper.Map<PersonaDetalle>(e);
                await Navigator.PushAsync<PersonPageVM>(vm =>
                {
                    vm.InitParameters(persDetalle);
                });
            }
        }
        #endregion

    }
}
