/*
 * Thin async wrapper over the PersonasPresentesClient of the injected web API client, covering
 * meeting points, the people at each point and their confirmation state. Every method forwards
 * usuarioID and its other arguments and returns the client's result unchanged. The class keeps no
 * state besides the client, so calls can come in any order.
 */
using System;
using System.Threading.Tasks;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services
{
    public class PersonasPresentesService : IPersonasPresentesService
    {
        private IWebApiClient _webApiClient;

        public PersonasPresentesService(IWebApiClient webApiClient)
        {
            _webApiClient = webApiClient;
        }

        public async Task<bool> LanzarListadoPresentes(int usuarioID)
        {
            return await _webApiClient.PersonasPresentesClient.LanzarListadoPresentes(usuarioID);
        }

        public async Task<ListaPuntosReunionResponse> GetPuntosReunion(int usuarioID)
        {
            var response = await _webApiClient.PersonasPresentesClient.GetPuntosReunion(usuarioID);
            return response;
        }

        /// <summary>
        /// Filtering, paging and the confirmation-state choice are all left to the server;
        /// textFilter and criteria are passed on exactly as given.
        /// </summary>
        public async Task<ListaPersonasPresentesResponse> GetPersonasPorPuntoReunion(int usuarioID, int puntoReunionID, string textFilter, PagedCriteria criteria, eEstadoConfirmacion estadoConfirmacion)
        {
            var response = await _webApiClient.PersonasPresentesClient.GetPersonasPorPuntoReunion(usuarioID, puntoReunionID, textFilter, criteria, estadoConfirmacion);
            return response;
        }

        public async Task<PersonaPresenteDetalle> GetPersona(int usuarioID, int idPersona, eTipoPersona tipoPersona)
        {
            // The person type enum goes over as its integer value.
            return await _webApiClient.PersonasPresentesClient.GetPersona(usuarioID, idPersona, (int)tipoPersona);
        }

        public async Task<bool> PostPersonasPresentesDesconfirmarTodos(int usuarioID)
        {
            return await _webApiClient.PersonasPresentesClient.PostPersonasPresentesDeconfirmarTodos(usuarioID);
        }

        /// <summary>
        /// Returns the server's answer on whether unconfirming everyone is allowed;
        /// PostPersonasPresentesDesconfirmarTodos does not consult it itself.
        /// </summary>
        public async Task<bool> TerminalesConfirmacionPermitenDenconfirmarTodos(int usuarioID)
        {
            return await _webApiClient.PersonasPresentesClient.TerminalesConfirmacionPermitenDenconfirmarTodos(usuarioID);
        }
    }
}
