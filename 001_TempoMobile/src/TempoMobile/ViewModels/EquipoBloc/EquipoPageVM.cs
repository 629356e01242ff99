/*
 * Team list screen that gets people from the service's GetEquipo and sets IsEquipo to true on
 * each. The constructor and resume set the screen texts. While the page is visible, selecting a
 * person opens PersonPageVM with the mapped PersonaDetalle and the team flag.
 */
using AutoMapper;
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core;
using TempoMobile.Models.Equipo;
using Persona = TempoMobile.Models.Equipo.Persona;
using PersonaDetalle = TempoMobile.Models.Equipo.PersonaDetalle;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.ViewModels.EquipoBloc
{
    public class EquipoPageVM : BaseEquipoPageVM<Persona>
    {
        #region Constructores
        public EquipoPageVM()

        {
            SearchText = String.Empty;
            EstablecerTextosDeLaPantalla();
        }

        #endregion

        #region Propiedades

        protected override bool IsEquipoPage
        {
            get { return true; }
        }

        #endregion

        #region Metodos Ciclo de Vida

        public override async Task OnAppearingAsync()
        {
            // Unlike the Bloc pages, this subscribes before the base appearing logic and
            // unsubscribes before the base disappearing logic. Either way the handler is attached
            // only between appearing and disappearing.
            OnSelectedItem += EquipoPageVM_OnSelectedItem;
            await base.OnAppearingAsync();
        }

        public override async Task OnDisappearingAsync()
        {
            OnSelectedItem -= EquipoPageVM_OnSelectedItem;
            await base.OnDisappearingAsync();
        }

        /// <summary>
        /// Resume refreshes the texts only, and the base reload of the current tab is not called.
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
            return await _equipoService.GetEquipo(usuarioID, estado, textFilter, criteria);
        }

        private void EstablecerTextosDeLaPantalla()
        {
            Title = TMSettings.Textos.EQUIPO;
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
                // Set before navigating, so coming back skips one reload and keeps the list.
                _skipRefreshData = true;
                var persDetalle = Mapper.Map<PersonaDetalle>(e);
                await Navigator.PushAsync<PersonPageVM>(vm =>
                {
                    vm.Persona = persDetalle;
                    // Always true here, because IsEquipoPage is true for this class.
                    vm.IsEquipo = IsEquipoPage;
                });
            }
        }
        #endregion
    }
}
