/*
 * Declares the calls behind a presence listing for a user: launching the listing and reading
 * meeting points. It also pages the people at one point by search text and confirmation state,
 * reads one person's detail and unconfirms everyone.
 */
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IPersonasPresentesService
    {
        Task<bool> LanzarListadoPresentes(int usuarioID);
        Task<ListaPuntosReunionResponse> GetPuntosReunion(int usuarioID);
        Task<ListaPersonasPresentesResponse> GetPersonasPorPuntoReunion(int usuarioID, int puntoReunionID, string textFilter, PagedCriteria criteria, eEstadoConfirmacion estadoConfirmacion);
        /// <summary>
        /// A person is looked up by id together with an eTipoPersona.
        /// </summary>
        Task<PersonaPresenteDetalle> GetPersona(int usuarioID, int idPersona, eTipoPersona tipoPersona);
        /// <summary>
        /// Returns only a bool rather than a response object, as LanzarListadoPresentes does.
        /// </summary>
        Task<bool> PostPersonasPresentesDesconfirmarTodos(int usuarioID);
        Task<bool> TerminalesConfirmacionPermitenDenconfirmarTodos(int usuarioID); // activa o desactiva el botón de desconfirmar todos
    }
}
