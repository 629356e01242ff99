/*
 * Contract for a paged, text-filtered list of people for a user, narrowed by a numeric state.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IBlocClient
	{
        Task<ListaPersonasResponse> GetBloc(int usuarioID, int estado, string textFilter, PagedCriteria criteria);
	}
}
