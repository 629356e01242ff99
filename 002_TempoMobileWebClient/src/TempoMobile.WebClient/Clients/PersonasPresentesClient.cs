/*
 * Sends requests to the PersonasPresentesFeatures endpoints for one user at a time, always with
 * usuarioID as the first URL value and any further ids after it. Results are returned exactly as
 * BaseClient reads them back. Most calls are GETs. The persons for one puntoReunionID are fetched
 * by a POST whose body carries filter, paging and confirmation state, and the bulk de-confirmation
 * is a POST with an empty body.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal class PersonasPresentesClient : BaseClient, IPersonasPresentesClient
    {
        public PersonasPresentesClient()
        {
        }

        public async Task<bool> LanzarListadoPresentes(int usuarioID)
        {
            var urlConfig = PersonasPresentesFeatures.LANZAR_LISTADO_PRESENTES_GET.GetConfiguration().WithUrlParameters(usuarioID);

            bool model = await GetAsync<bool>(urlConfig);

            return model;
        }

        public async Task<ListaPuntosReunionResponse> GetPuntosReunion(int usuarioID)
        {
            var urlConfig = PersonasPresentesFeatures.PUNTOS_REUNION_GET.GetConfiguration().WithUrlParameters(usuarioID);

            ListaPuntosReunionResponse model = await GetAsync<ListaPuntosReunionResponse>(urlConfig);

            return model;
        }

        public async Task<ListaPersonasPresentesResponse> GetPersonasPorPuntoReunion(int usuarioID, int puntoReunionID, string textFilter, PagedCriteria criteria, eEstadoConfirmacion estadoConfirmacion)
        {
            // Filter, paging and confirmation state travel in the body; the URL carries only
            // usuarioID and puntoReunionID.
            var request = new ListaPersonasPresentesRequestContent
            {
                EstadoConfirmacion = estadoConfirmacion,
                PagedCriteria = criteria,
                TextFilter = textFilter,
            };

            var urlConfig = PersonasPresentesFeatures.PERSONAS_POR_PUNTO_REUNION_POST.GetConfiguration().WithUrlParameters(usuarioID, puntoReunionID);

            // This PostAsync overload takes both request and response types, so the reply is read
            // as a ListaPersonasPresentesResponse.
            var model = await PostAsync<ListaPersonasPresentesRequestContent, ListaPersonasPresentesResponse>(urlConfig, request);

            return model;
        }

        public async Task<PersonaPresenteDetalle> GetPersona(int usuarioID, int idPersona, int tipoPersona)
        {
            var urlConfig = PersonasPresentesFeatures.PERSONA_PRESENTE_DETALLE_GET.GetConfiguration().WithUrlParameters(usuarioID, idPersona, tipoPersona);

            PersonaPresenteDetalle model = await GetAsync<PersonaPresenteDetalle>(urlConfig);

            return model;
        }

        public async Task<bool> PostPersonasPresentesDeconfirmarTodos(int usuarioID)
        {
            var urlConfig = PersonasPresentesFeatures.PERSONAS_PRESENTES_DESCONFIRMAR_TODOS.GetConfiguration().WithUrlParameters(usuarioID);

            // The body is an empty string, and the bool comes from PostAsync itself rather than
            // from anything decoded here.
            bool response = await this.PostAsync<string>(urlConfig, string.Empty);
            return response;
        }

        public async Task<bool> TerminalesConfirmacionPermitenDenconfirmarTodos(int usuarioID)
        {
            var urlConfig = PersonasPresentesFeatures.TERMINALES_CONFIRMACION_PERMITEN_DESCONFIRMAR_TODOS.GetConfiguration().WithUrlParameters(usuarioID);

            bool response = await this.GetAsync<bool>(urlConfig);
            return response;
        }
    }
}
