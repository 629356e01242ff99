/*
 * Contract for attendance at meeting points: starting a presence listing, listing meeting points
 * and the people at one, reading one person's detail, and unconfirming everyone at once.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Clients
{
    public interface IPersonasPresentesClient
	{
		Task<bool> LanzarListadoPresentes(int usuarioID);
        Task<ListaPuntosReunionResponse> GetPuntosReunion(int usuarioID);
        /// <summary>
        /// People at a point are paged and text-filtered, and narrowed further by confirmation
        /// state.
        /// </summary>
        Task<ListaPersonasPresentesResponse> GetPersonasPorPuntoReunion(int usuarioID, int puntoReunionID, string textFilter, PagedCriteria criteria, eEstadoConfirmacion estadoConfirmacion);
        Task<PersonaPresenteDetalle> GetPersona(int usuarioID, int idPersona, int tipoPersona);
        Task<bool> PostPersonasPresentesDeconfirmarTodos(int usuarioID);
        /// <summary>
        /// Reports whether the confirmation terminals allow the unconfirm-all operation that
        /// PostPersonasPresentesDeconfirmarTodos performs.
        /// </summary>
        Task<bool> TerminalesConfirmacionPermitenDenconfirmarTodos(int usuarioID);
	}
}
