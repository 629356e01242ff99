/*
 * Fetches a paged, text-filtered ListaPersonasResponse for the bloc feature through the base
 * client's POST helper.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
    internal class BlocClient : BaseClient, IBlocClient
    {
        /// <summary>
        /// usuarioID and estado go into the BLOC_GET URL, while criteria and textFilter travel in
        /// the request body.
        /// </summary>
        public async Task<ListaPersonasResponse> GetBloc(int usuarioID, int estado, string textFilter, PagedCriteria criteria) => await PostAsync<ListaPersonasRequestContent, ListaPersonasResponse>
            (BlocFeatures.BLOC_GET.GetConfiguration().WithUrlParameters(usuarioID, estado), new ListaPersonasRequestContent
            {
                PagedCriteria = criteria,
                TextFilter = textFilter
            });
    }
}
