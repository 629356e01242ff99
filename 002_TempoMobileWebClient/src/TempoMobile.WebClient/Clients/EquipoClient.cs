/*
 * Reads team data for a user through three calls. A paged, text-filtered person list is posted
 * like the bloc query, one person's details come by GET, and a person's image comes as raw bytes.
 * Each call builds its URL from an EquipoFeatures configuration, with the requesting user's ID
 * first.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal class EquipoClient : BaseClient, IEquipoClient
    {
        /// <summary>
        /// estado goes into the URL, while criteria and textFilter go in the body.
        /// </summary>
        public async Task<ListaPersonasResponse> GetEquipo(int usuarioID, int estado, string textFilter, PagedCriteria criteria) => await PostAsync<ListaPersonasRequestContent, ListaPersonasResponse>
            (EquipoFeatures.EQUIPO_GET.GetConfiguration().WithUrlParameters(usuarioID, estado), new ListaPersonasRequestContent
            {
                PagedCriteria = criteria,
                TextFilter = textFilter
            });

        public async Task<PersonaDetalle> GetPersona(int usuarioID, int idPersona)
           => await GetAsync<PersonaDetalle>(EquipoFeatures.PERSONA_GET.GetConfiguration().WithUrlParameters(usuarioID, idPersona));

        public async Task<byte[]> GetImagen(int pUsuarioID, int usuarioIdPersona)
          => await GetByteArrayAsync(EquipoFeatures.PERSONA_GET_IMAGE.GetConfiguration().WithUrlParameters(pUsuarioID, usuarioIdPersona), false);
    }
}
