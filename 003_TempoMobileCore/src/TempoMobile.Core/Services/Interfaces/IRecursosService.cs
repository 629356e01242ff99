/*
 * Declares resource retrieval. One call requests the resources as a whole and reports the outcome
 * as a WebClientResult. Separate calls return each kind of resource: configuration, languages,
 * incidents (plain, daily and hourly), permissions, pass directions, tasks and texts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.Models;
using TempoMobile.Core.WebApiHelpers;

namespace TempoMobile.Core.Services.Interfaces
{
    public interface IRecursosService
    {
        /// <summary>
        /// Interfaz para acceder a los recursos usados por MobileClient.
        /// </summary>
        /// <returns></returns>
        Task<WebClientResult> SolicitarRecursosAsync();

        Task<IEnumerable<Configuracion>> ObtenerConfiguracionAsync();

        /// <summary>
        /// Languages come back as a List, while every other getter returns an IEnumerable.
        /// </summary>
        Task<List<Idioma>> ObtenerIdiomasAsync();

        Task<IEnumerable<Incidencia>> ObtenerIncidenciasAsync();

        Task<IEnumerable<IncidenciaDiaria>> ObtenerIncidenciasDiariasAsync();

        Task<IEnumerable<IncidenciaPorHoras>> ObtenerIncidenciasPorHorasAsync();

        Task<IEnumerable<Permiso>> ObtenerPermisosAsync();

        Task<IEnumerable<SentidoDePaso>> ObtenerSentidosDePasoAsync();

        Task<IEnumerable<Tarea>> ObtenerTareasAsync();

        Task<IEnumerable<Texto>> ObtenerTextosAsync();
    }
}
