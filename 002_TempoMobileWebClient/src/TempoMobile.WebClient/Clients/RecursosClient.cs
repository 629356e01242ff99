/*
 * Fetches the Recursos for a user at a given moment.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Extensions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.Clients
{
	internal class RecursosClient : BaseClient, IRecursosClient
	{
		public RecursosClient()
		{
		}

		public async Task<Recursos> GetRecursosAsync(int pUsuarioID, System.DateTime pFecha)
		{
			// pFecha keeps its full time in "o" form, ending in Z, an offset or neither according
			// to its Kind, unlike the day-truncated dates in MarcajesClient.
			var urlConfig = GeneralFeatures.RECURSOS.GetConfiguration()
				.WithUrlParameters(pUsuarioID, pFecha.ToString("o"));

			Recursos model = await GetAsync<Recursos>(urlConfig);

			return model;
		}
	}
}
