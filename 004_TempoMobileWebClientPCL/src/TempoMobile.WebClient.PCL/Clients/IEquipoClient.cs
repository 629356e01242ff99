/*
 * Contract for a user's team: a paged, filtered people list, one person's detail and a person's
 * image as raw bytes.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Clients
{
	public interface IEquipoClient
	{
		Task<ListaPersonasResponse> GetEquipo(int usuarioID, int estado, string textFilter, PagedCriteria criteria);
		
		Task<PersonaDetalle> GetPersona(int usuarioID, int idPersona);

		Task<byte[]> GetImagen(int pUsuarioID, int usuarioIdPeronsa);
	}
}
