/*
 * Synchronises reference data (configuration, languages, incidences, permissions, passage
 * directions, tasks and texts) from the web API into local repositories and settings, and serves
 * it back from those repositories. SolicitarRecursosAsync fetches the connected user's resources
 * changed since the last sync and maps them with AutoMapper. It stores them through
 * GuardarRecursos and then advances the user's last-sync time to the server's Hora. Storage
 * replaces data wholesale: shared tables are emptied and refilled, per-user tables are cleared for
 * that user, and permissions, texts and configuration are also dumped into SettingsHelpers.
 */
using AutoMapper;
using FenveRix.Diagnostics;
using FenveRix.Entities;
using FenveRix.Repositories;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TempoMobile.Core.CrashReporting;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.Core.Services
{
    public class RecursosService : IRecursosService
    {
        private IConfiguracionRepository _configuracionRepository;
        private IIdiomasRepository _idiomasRepository;
        private IIncidenciasRepository _incidenciasRepository;
        private IIncidenciasDiariaRepository _incidenciasDiariasRepository;
        private IIncidenciasPorHorasRepository _incidenciasPorHorasRepository;
        private IPermisosRepository _permisosRepository;
        private ISentidosDePasoRepository _sentidosDePasoRepository;
        private ITareasRepository _tareasRepository;
        private ITextosRepository _textosRepository;
        private IWebApiClient _webApiClient;
        private IWebClientCaller _webClientCaller;

        public RecursosService(IConfiguracionRepository configuracionRepository, IIdiomasRepository idiomasRepository, IIncidenciasRepository incidenciasRepository, IIncidenciasDiariaRepository incidenciasDiariasRepository, IIncidenciasPorHorasRepository incidenciasPorHorasRepository, IPermisosRepository permisosRepository, ISentidosDePasoRepository sentidosDePasoRepository, ITareasRepository tareasRepository, ITextosRepository textosRepository, IWebApiClient webApiClient, IAccountService accountService, IWebClientCaller webClientCaller)
        {
            _configuracionRepository = configuracionRepository;
            _idiomasRepository = idiomasRepository;
            _incidenciasRepository = incidenciasRepository;
            _incidenciasDiariasRepository = incidenciasDiariasRepository;
            _incidenciasPorHorasRepository = incidenciasPorHorasRepository;
            _permisosRepository = permisosRepository;
            _sentidosDePasoRepository = sentidosDePasoRepository;
            _tareasRepository = tareasRepository;
            _textosRepository = textosRepository;
            _webApiClient = webApiClient;
            _webClientCaller = webClientCaller;
        }

        /// <summary>
        /// Returns Success true whenever the server call succeeded, even if no resources came back.
        /// In that case permissions are reloaded from the local store into settings, and texts are
        /// reloaded too for a non-default language.
        /// </summary>
        public async Task<WebClientResult> SolicitarRecursosAsync()
        {
            WebClientResult response = new WebClientResult();
            WebClientResult<WebClient.PCL.Models.Recursos> clientResponse = null;

            using (Chronometer chronometer = new Chronometer(false))
            {
                try
                {
                    // Any exception from here to the end of the retry is reported to CrashReport
                    // and swallowed. clientResponse then stays null or holds the last response
                    // obtained, and the code below decides from that.
                    var usuarioConectado = await Identity.Instance.Service.GetUsuarioConectado();
                    chronometer.Lap("usuarioConectado");

                    clientResponse = await _webClientCaller.ExecuteAction<WebClient.PCL.Models.Recursos>(() => _webApiClient.RecursosClient.GetRecursosAsync(usuarioConectado.UsuarioId, usuarioConectado.FechaUltimaSincronizacion));
                    chronometer.Lap("GetRecursosAsync");

                    // BUG QUE TIENE EL SERVIDOR Y QUE DEVUELVE SIEMPRE EN LA SINCRO NULL PARA LA HORA A LA QUE LA HEMOS LLAMADO
                    if (clientResponse.Result == null)
                    {
                        // The retry from DateTime.MinValue runs only when no permission rows are
                        // stored for the current user. A user who already has permission rows
                        // keeps the null result and falls into the local-reload branch below.
                        if ((await _permisosRepository.GetAllByUserAsync(UsuarioSettings.ID)).Count == 0)
                        {
                            chronometer.Lap("usuarioConectado_bug_mobile_2_to_3");
                            // El fallo del servidor se corrige pasándole DateTime.MinValue como fecha de última sincronización.
                            clientResponse = await _webClientCaller.ExecuteAction<WebClient.PCL.Models.Recursos>(() => _webApiClient.RecursosClient.GetRecursosAsync(usuarioConectado.UsuarioId, DateTime.MinValue));
                            chronometer.Lap("GetRecursosAsync_bug_mobile_2_to_3");
                        }
                    }

                }
                catch (Exception e)
                {
                    CrashReport.Instance.Send(e);
                }

                // A null clientResponse, left by an exception before the first call returned, ends
                // here as a failure with a null WebApiException.
                if (clientResponse != null && clientResponse.Success)
                {
                    response.Success = true;

                    if (clientResponse.Result != null)
                    {
                        // Mapping, saving and updating the sync time sit outside the try block, so
                        // an exception here propagates to the caller and the last-sync time is not
                        // advanced.
                        Recursos recursos = Mapper.Map<Recursos>(clientResponse.Result);
                        chronometer.Lap(".Map<Recursos>");

                        // !!! Este método trabaja con SQLite y guarda los recursos en BBDD.
                        await GuardarRecursos(recursos);
                        chronometer.Lap("GuardarRecursos");

                        // The sync time comes from the server's Hora in the response, not the
                        // device clock, and is written only after GuardarRecursos completes.
                        await Identity.Instance.Service.ActualizarFechaUltimaSincronizacionDelUsuarioConectado(clientResponse.Result.Hora);
                        chronometer.Lap("ActualizarFechaUltimaSincronizacionDelUsuarioConectado");
                    }
                    else
                    {
                        SettingsHelpers.VolcadoDePermisosASettings(await _permisosRepository.GetAllByUserAsync(UsuarioSettings.ID));
                        // Texts are reloaded only when the user's language differs from
                        // Textos.CULTURE.
                        if (!Textos.CULTURE.Equals(UsuarioSettings.IDIOMA))
                        {
                            SettingsHelpers.VolcadoDeTextosASettings(await _textosRepository.GetByCultureAsync(UsuarioSettings.IDIOMA), UsuarioSettings.IDIOMA);
                        }
                    }
                }
                else
                {
                    response.Success = false;
                    response.WebApiException = clientResponse?.WebApiException;
                }
            }

            return response;
        }

        public async Task<IEnumerable<Configuracion>> ObtenerConfiguracionAsync()
        {
            return await _configuracionRepository.GetAllAsync();
        }

        public async Task<List<Idioma>> ObtenerIdiomasAsync()
        {
            return await _idiomasRepository.GetAllAsync();
        }

        /// <summary>
        /// Per-user lists are filtered by UsuarioSettings.ID, while configuration, languages,
        /// passage directions and texts are read whole.
        /// </summary>
        public async Task<IEnumerable<Incidencia>> ObtenerIncidenciasAsync()
        {
            return await _incidenciasRepository.GetAllByUserAsync(UsuarioSettings.ID);
        }

        public async Task<IEnumerable<IncidenciaDiaria>> ObtenerIncidenciasDiariasAsync()
        {
            return await _incidenciasDiariasRepository.GetAllByUserAsync(UsuarioSettings.ID);
        }

        public async Task<IEnumerable<IncidenciaPorHoras>> ObtenerIncidenciasPorHorasAsync()
        {
            return await _incidenciasPorHorasRepository.GetAllByUserAsync(UsuarioSettings.ID);
        }

        public async Task<IEnumerable<Permiso>> ObtenerPermisosAsync()
        {
            return await _permisosRepository.GetAllByUserAsync(UsuarioSettings.ID);
        }

        public async Task<IEnumerable<SentidoDePaso>> ObtenerSentidosDePasoAsync()
        {
            return await _sentidosDePasoRepository.GetAllAsync();
        }

        public async Task<IEnumerable<Tarea>> ObtenerTareasAsync()
        {
            return await _tareasRepository.GetAllByUserAsync(UsuarioSettings.ID);
        }

        public async Task<IEnumerable<Texto>> ObtenerTextosAsync()
        {
            return await _textosRepository.GetAllAsync();
        }

        /// <summary>
        /// When connected, looks up the text for the user's language only; when not connected,
        /// looks it up by id alone. If nothing is found, the id itself is returned, so
        /// ObtenerTexto("X") with no match yields "X".
        /// </summary>
        public string ObtenerTexto(string textoId)
        {
            Texto texto = null;
            var retorno = textoId;

            if (UsuarioSettings.CONECTADO)
            {
                texto = _textosRepository.FindByCulture(textoId, UsuarioSettings.IDIOMA);
            }
            else if (texto == null)
            {
                texto = _textosRepository.FindByTextId(textoId);
            }

            if (texto != null) retorno = texto.Valor;

            return retorno;
        }

        /// <summary>
        /// UsuarioSettings.ID is read once, so every per-user table is stamped with the same id.
        /// Configuration goes only to settings, languages and passage directions replace their
        /// whole tables, and the per-user sets replace just that user's rows. For those sets and
        /// the shared tables, a null list leaves the stored rows untouched.
        /// </summary>
        private async Task GuardarRecursos(Recursos recursos)
        {
            if (recursos != null)
            {
                var usuarioId = UsuarioSettings.ID;

                GuardarConfiguracion(recursos.Configuracion);
                await GuardarDatos(_idiomasRepository, recursos.Idiomas);
                await GuardarDatos(usuarioId, _incidenciasRepository, recursos.Incidencias);
                await GuardarDatos(usuarioId, _incidenciasDiariasRepository, recursos.IncidenciasDiarias);
                await GuardarDatos(usuarioId, _incidenciasPorHorasRepository, recursos.IncidenciasPorHoras);
                await GuardarPermisos(usuarioId, recursos.Permisos);
                await GuardarDatos(_sentidosDePasoRepository, recursos.SentidosDePaso);
                await GuardarDatos(usuarioId, _tareasRepository, recursos.Tareas);
                await GuardarTextos(recursos.Textos);
            }
        }

        /// <summary>
        /// Empties the whole table before the bulk insert, so the stored set becomes exactly the
        /// received list; an empty list clears the table.
        /// </summary>
        private async Task GuardarDatos<T>(IRepository<T> repositorio, List<T> elementos)
            where T : class, IEntity
        {
            if (elementos != null && elementos.Count >= 0)
            {
                await repositorio.DeleteAllAsync();
                await repositorio.BulkInsertAsync(elementos);
            }
        }

        /// <summary>
        /// Clears this user's rows via DeleteByUserAsync, then stamps every received item with the
        /// same user id before inserting. This way the by-user reads and the next sync's delete
        /// match these rows, and an empty list just clears them.
        /// </summary>
        private async Task GuardarDatos<T>(int usuarioId, IUsuarioBaseRepository<T> repositorio, List<T> elementos)
            where T : class, IUsuarioBaseModel, new()
        {
            if (elementos != null && elementos.Count >= 0)
            {
                await repositorio.DeleteByUserAsync(usuarioId);
                foreach (var item in elementos)
                {
                    item.UsuarioId = usuarioId;
                }
                await repositorio.BulkInsertAsync(elementos);
            }
        }

        private async Task<IEnumerable<T>> ObtenerDatos<T>(IRepository<T> repositorio)
            where T : class, IEntity
        {
            return await repositorio.GetAllAsync();
        }

        /// <summary>
        /// Configuration is not kept in a repository here: a non-null list is only dumped into
        /// settings, and null leaves the settings as they were.
        /// </summary>
        private void GuardarConfiguracion(List<Configuracion> elementos)
        {
            if (elementos != null)
            {
                SettingsHelpers.VolcadoDeConfiguracionASettings(elementos);
            }
        }

        /// <summary>
        /// Settings receive the texts under UsuarioSettings.IDIOMA, while the database rows are
        /// replaced for, and stamped with, the connected user's Idioma. Stamping Cultura is what
        /// lets GetByCultureAsync and FindByCulture find them later. The else branch runs only for
        /// a null list.
        /// </summary>
        private async Task GuardarTextos(List<Texto> elementos)
        {
            if (elementos != null && elementos.Count >= 0)
            {
                SettingsHelpers.VolcadoDeTextosASettings(elementos, UsuarioSettings.IDIOMA);

                var usuarioConectado = await Identity.Instance.Service.GetUsuarioConectado();
                await _textosRepository.DeleteRecordsByCultureAsync(usuarioConectado.Idioma);

                foreach(var texto in elementos)
                {
                    texto.Cultura = usuarioConectado.Idioma;
                }

                await _textosRepository.BulkInsertAsync(elementos);
            }
            else
            {
                if (!Textos.CULTURE.Equals(UsuarioSettings.IDIOMA))
                {
                    SettingsHelpers.VolcadoDeTextosASettings(await _textosRepository.GetByCultureAsync(UsuarioSettings.IDIOMA), UsuarioSettings.IDIOMA);
                }
            }
        }

        /// <summary>
        /// Old permission rows are deleted before the new ones are dumped into settings and
        /// inserted with the user id; a null list instead refreshes settings from the permissions
        /// already stored.
        /// </summary>
        private async Task GuardarPermisos(int usuarioId, List<Permiso> elementos)
        {
            if (elementos != null && elementos.Count >= 0)
            {
                await _permisosRepository.DeleteByUserAsync(usuarioId);
                SettingsHelpers.VolcadoDePermisosASettings(elementos);

                foreach (var item in elementos)
                {
                    item.UsuarioId = usuarioId;
                }

                await _permisosRepository.BulkInsertAsync(elementos);
            }
            else
            {
                SettingsHelpers.VolcadoDePermisosASettings(await _permisosRepository.GetAllByUserAsync(UsuarioSettings.ID));
            }
        }
    }
}
