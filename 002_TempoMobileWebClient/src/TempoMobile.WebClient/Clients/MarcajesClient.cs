/*
 * Wraps the MarcajesFeatures endpoints for reading the server clock and for adding, listing,
 * fetching, updating, confirming and deleting Marcaje records. Each method gets a configuration,
 * fills its URL slots in argument order with WithUrlParameters, may add named parameters, and
 * passes it to the inherited GetAsync, PostAsync, PutAsync or DeleteAsync. Most dates are cut to
 * midnight, marked UTC and written in round-trip "o" form. GetMarcaje instead sends a
 * minute-precision string. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.WebClient.PCL.Clients;
using TempoMobile.WebClient.PCL.Models;
using TempoMobile.Core.Helpers;
using TempoMobile.WebClient.PCL.Features;
using TempoMobile.WebClient.PCL.Features.Config;
using TempoMobile.WebClient.PCL.Features.Extensions;

namespace TempoMobile.WebClient.Clients
{
    internal class MarcajesClient : BaseClient, IMarcajesClient
    {
        public MarcajesClient()
        {
        }

        public async Task<DateTime> GetFechaHoraServidorAsync(int usuarioID)
        {
            var urlConfig = MarcajesFeatures.MARCAJES_FECHA_HORA.GetConfiguration().WithUrlParameters(usuarioID);

            DateTime model = await GetAsync<DateTime>(urlConfig);

            return model;
        }

        public async Task AddMarcajeAsync(Marcaje marcaje)
        {

            // Fecha is rebuilt from its own year-to-second fields with Kind set to Utc. The clock
            // values are relabelled, not converted, and anything below a second is lost, so
            // 10:15:30.750 local becomes 10:15:30 UTC. The caller's object is changed in place,
            // and a null Fecha is posted as it is.
            if (marcaje.Fecha != null)
                marcaje.Fecha = new System.DateTime(marcaje.Fecha.Value.Year, marcaje.Fecha.Value.Month, marcaje.Fecha.Value.Day, marcaje.Fecha.Value.Hour, marcaje.Fecha.Value.Minute, marcaje.Fecha.Value.Second, DateTimeKind.Utc);

            var urlConfig = MarcajesFeatures.MARCAJE_POST.GetConfiguration();

            await PostAsync<Marcaje>(urlConfig, marcaje);
        }

        public async Task<List<Marcaje>> GetListaMarcajesPaginado(int usuarioID, DateTime fecha)
        {
            // Only the calendar day is kept: 14:30 on some day becomes midnight of that day with
            // Kind Utc, which "o" writes as T00:00:00.0000000Z.
            var fecha_inicio = new System.DateTime(fecha.Year, fecha.Month, fecha.Day, 0, 0, 0, DateTimeKind.Utc).ToString("o");

            var urlConfig = MarcajesFeatures.MARCAJES_GET_LIST_PAGED.GetConfiguration().WithUrlParameters(usuarioID, fecha_inicio);

            List<Marcaje> model = await GetAsync<List<Marcaje>>(urlConfig);

            return model;
        }

        public async Task<MarcajesResponse> GetListaMarcajes(int usuarioID, DateTime fechaInicio, DateTime fechaFin)
        {
            var fecha_inicio = new System.DateTime(fechaInicio.Year, fechaInicio.Month, fechaInicio.Day, 0, 0, 0, DateTimeKind.Utc).ToString("o");
            var fecha_fin = new System.DateTime(fechaFin.Year, fechaFin.Month, fechaFin.Day, 0, 0, 0, DateTimeKind.Utc).ToString("o");

            // Version's string constructor throws when ApiAssemblyVersion is not a valid version
            // string.
            var apiVersion = new Version(VersionSettings.ApiAssemblyVersion);

            var urlConfig = MarcajesFeatures.MARCAJES_PAGE.GetConfiguration(apiVersion)
                .WithUrlParameters(usuarioID, fecha_inicio, fecha_fin);

            // The reply is read according to the configuration's ApiVersion. At 2 or below it is
            // read as a plain list and wrapped in a MarcajesResponse with true as second argument;
            // above 2 it is read as a MarcajesResponse directly.
            if (urlConfig.ApiVersion <= 2)
            {
                List<Marcaje> model2 = await GetAsync<List<Marcaje>>(urlConfig);
                return new MarcajesResponse(model2, true);
            }

            MarcajesResponse model = await GetAsync<MarcajesResponse>(urlConfig);
            return model;
        }

        public async Task<List<Marcaje>> GetMarcajesDiaHistorico(int usuarioID, DateTime fechaInicio, DateTime fechaFin)
        {
            var fecha_inicio = new System.DateTime(fechaInicio.Year, fechaInicio.Month, fechaInicio.Day, 0, 0, 0, DateTimeKind.Utc).ToString("o");
            // fecha_fin is midnight at the start of its day, not the end of it.
            var fecha_fin = new System.DateTime(fechaFin.Year, fechaFin.Month, fechaFin.Day, 0, 0, 0, DateTimeKind.Utc).ToString("o");

            var urlConfig = MarcajesFeatures.MARCAJES_GET_UPDATE_DAY_HISTORICO.GetConfiguration().WithUrlParameters(usuarioID, fecha_inicio, fecha_fin);

            List<Marcaje> model = await GetAsync<List<Marcaje>>(urlConfig);

            return model;
        }

        public async Task<Marcaje> GetMarcaje_old(int usuarioId, int? idEtempo, int? idMillenium)
        {
            var urlConfig = MarcajesFeatures.MARCAJE_OLD_GET.GetConfiguration().WithUrlParameters(usuarioId);

            // Each id becomes a named parameter only when it has a value; with both null only
            // usuarioId is sent.
            if (idEtempo.HasValue)
            {
                urlConfig.AddParameter("idEtempo", idEtempo.Value.ToString());
            }
            if (idMillenium.HasValue)
            {
                urlConfig.AddParameter("idMillenium", idMillenium.Value.ToString());
            }

            Marcaje model = await GetAsync<Marcaje>(urlConfig);

            return model;
        }

        public async Task<Marcaje> GetMarcaje(int usuarioId, int? idEtempo, int? idMillenium, DateTime fecha)
        {
            var urlConfig = MarcajesFeatures.MARCAJE_GET.GetConfiguration().WithUrlParameters(usuarioId);

            if (idEtempo.HasValue)
            {
                urlConfig.AddParameter("idEtempo", idEtempo.Value.ToString());
            }
            if (idMillenium.HasValue)
            {
                urlConfig.AddParameter("idMillenium", idMillenium.Value.ToString());
            }

            // Unlike the other dates, this one keeps the local clock reading, ignores Kind and
            // drops seconds, so 09:05:42 is sent as the day followed by 09:05.
            urlConfig.AddParameter("fechaFichaje", fecha.ToString("yyyy-MM-dd HH:mm"));

            Marcaje model = await GetAsync<Marcaje>(urlConfig);

            return model;
        }


        public async Task PutMarcaje(Marcaje marcaje)
        {
            var urlConfig = MarcajesFeatures.MARCAJE_PUT.GetConfiguration();

            await PutAsync<Marcaje>(urlConfig, marcaje);
        }

        public async Task PostMarcajeConfirmacion(int usuarioID, MarcajeConfirmacion marcajeConfirmacion)
        {
            var urlConfig = MarcajesFeatures.POST_MARCAJE_CONFIRMACION.GetConfiguration().WithUrlParameters(usuarioID);

            await PostAsync<MarcajeConfirmacion>(urlConfig, marcajeConfirmacion);
        }

        public async Task DeleteUltimoMarcajePersona(int usuarioID, int personaId, int tipoPersona)
        {
            var urlConfig = MarcajesFeatures.DELETE_ULTIMO_MARCAJE.GetConfiguration().WithUrlParameters(usuarioID, personaId, tipoPersona);

            await DeleteAsync(urlConfig);
        }
    }
}
