/*
 * Declares the asynchronous operations on marcajes: submitting and updating one, reading the
 * server's date and time, and listing them by date range or by a single date. A single marcaje is
 * fetched by either of two optional ids. The remaining calls post a confirmation and delete a
 * person's last marcaje.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL.Enumerations;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IMarcajesService
    {
        Task<WebClientResult> RealizarMarcajeAsync(MarcajeRequest pMarcaje);
        /// <summary>
        /// obtiene la fecha y hora del servidor para registrar los marcajes
        /// </summary>
        /// <returns></returns>
        Task<DateTime> ObtenerFechaHoraServidorAsync();

        // get marcajes
        Task<WebClient.PCL.Models.MarcajesResponse> ObtenerListaMarcajes(int usuarioID, DateTime fechaInicio, DateTime fechaFin);
        Task<List<WebClient.PCL.Models.Marcaje>> GetListaMarcajesHistorico(int usuarioID, DateTime fechaInicio, DateTime fechaFin);

        /// <summary>
        /// The paginated listing takes only one date and has no page criteria in its signature.
        /// </summary>
        Task<List<WebClient.PCL.Models.Marcaje>> ObtenerListaMarcajesPaginado(int usuarioID, DateTime fecha);

        Task<WebClient.PCL.Models.Marcaje> ObtenerMarcaje_old(int usuarioId, int? idEtempo, int? idMillenium);

        /// <summary>
        /// Both identifiers are nullable, and unlike ObtenerMarcaje_old this overload also takes a
        /// date.
        /// </summary>
        Task<WebClient.PCL.Models.Marcaje> ObtenerMarcaje(int usuarioId, int? idEtempo, int? idMillenium, DateTime fecha);
       
        Task<WebClientResult> UpdateMarcaje(MarcajeUpdateRequest marcaje);

        /// <summary>
        /// Returns a plain Task, so no value comes back to the caller.
        /// </summary>
        Task PostMarcajeConfirmacion(int usuarioID, WebClient.PCL.Models.MarcajeConfirmacion marcajeConfirmacion);

        /// <summary>
        /// The person is named by both an id and an eTipoPersona.
        /// </summary>
        Task DeleteUltimoMarcajePersona(int usuarioID, int personaId, eTipoPersona tipoPersona);
    }
}
