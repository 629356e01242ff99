/*
 * Client-side service for punch records (marcajes) that forwards calls to the MarcajesClient of
 * the injected web API client. Create and update requests are first checked by private validators.
 * If they pass, they are copied into a Marcaje and sent through IWebClientCaller.ExecuteAction.
 * Otherwise a failed WebClientResult is returned without any server call, carrying a BadRequest
 * WebApiClientException with the validation text. The read, confirm and delete methods pass their
 * arguments straight through and return the client's result.
 */
using FenveRix.Helpers;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using TempoMobile.Core.Helpers;
using TempoMobile.Core.Models;
using TempoMobile.Core.Repositories.Interfaces;
using TempoMobile.Core.Services.Interfaces;
using static TempoMobile.Core.TMSettings;
using TempoMobile.Core.WebApiHelpers;
using TempoMobile.WebClient.PCL;
using TempoMobile.WebClient.PCL.Exceptions;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services
{
    public class MarcajesService : Services.Interfaces.IMarcajesService
    {
        private TempoMobile.WebClient.PCL.IWebApiClient _webApiClient;
        private IRecursosService _recursosServices;
        private IImageHelper _imageHelper;
        private IWebClientCaller _webClientCaller;

        public MarcajesService(IWebApiClient webApiClient, IRecursosService recursosServices, IImageHelper imageHelper, IWebClientCaller webClientCaller)
        {
            _webApiClient = webApiClient;
            _recursosServices = recursosServices;
            _imageHelper = imageHelper;
            _webClientCaller = webClientCaller;
        }

        /// <summary>
        /// Builds the failure locally in the same shape a server rejection would have, so callers
        /// read Success and WebApiException the same way in both cases.
        /// </summary>
        public async Task<WebClientResult> RealizarMarcajeAsync(MarcajeRequest pMarcaje)
        {
            WebClientResult response = new WebClientResult();
            string mensaje = string.Empty;

            if (ValidarMarcaje(pMarcaje, out mensaje))
            {
                Marcaje marcaje = ObtenerMarcaje(pMarcaje);
                response = await _webClientCaller.ExecuteAction(() => _webApiClient.MarcajesClient.AddMarcajeAsync(marcaje));
            }
            else
            {
                response.Success = false;
                response.WebApiException = new WebApiClientException(HttpStatusCode.BadRequest, new ApiError() { message = mensaje });
            }

            return response;
        }

        public async Task<DateTime> ObtenerFechaHoraServidorAsync()
        {
            // Takes the user id from UsuarioSettings.ID rather than from a parameter, so it
            // reflects whichever user is stored in settings at the time of the call.
            return await _webApiClient.MarcajesClient.GetFechaHoraServidorAsync(UsuarioSettings.ID);
        }

        public async Task<MarcajesResponse> ObtenerListaMarcajes(int usuarioID, DateTime fechaInicio, DateTime fechaFin)
        {
            return await _webApiClient.MarcajesClient.GetListaMarcajes(usuarioID, fechaInicio, fechaFin);
        }

        public async Task<List<Marcaje>> GetListaMarcajesHistorico(int usuarioID, DateTime fechaInicio, DateTime fechaFin)
        {
            return await _webApiClient.MarcajesClient.GetMarcajesDiaHistorico(usuarioID, fechaInicio, fechaFin);
        }


        public async Task<List<Marcaje>> ObtenerListaMarcajesPaginado(int usuarioID, DateTime fecha)
        {
            return await _webApiClient.MarcajesClient.GetListaMarcajesPaginado(usuarioID, fecha);
        }

        public async Task<Marcaje> ObtenerMarcaje_old(int usuarioId, int? idEtempo, int? idMillenium)
        {
            return await _webApiClient.MarcajesClient.GetMarcaje_old(usuarioId, idEtempo, idMillenium);
        }

        /// <summary>
        /// Both lookups accept either identifier as nullable; this overload also sends the date to
        /// the server.
        /// </summary>
        public async Task<Marcaje> ObtenerMarcaje(int usuarioId, int? idEtempo, int? idMillenium, DateTime fecha)
        {
            return await _webApiClient.MarcajesClient.GetMarcaje(usuarioId, idEtempo, idMillenium, fecha);
        }

        /// <summary>
        /// Follows the same validate, map and send path as RealizarMarcajeAsync, but uses the
        /// looser update validation and PutMarcaje instead of AddMarcajeAsync.
        /// </summary>
        public async Task<WebClientResult> UpdateMarcaje(MarcajeUpdateRequest pMarcaje)
        {
            WebClientResult response = new WebClientResult();
            string mensaje = string.Empty;

            if (ValidarMarcajeUpdate(pMarcaje, out mensaje))
            {
                Marcaje marcaje = ObtenerMarcajeUpdate(pMarcaje);
                response = await _webClientCaller.ExecuteAction(() => _webApiClient.MarcajesClient.PutMarcaje(marcaje));
            }
            else
            {
                response.Success = false;
                response.WebApiException = new WebApiClientException(HttpStatusCode.BadRequest, new ApiError() { message = mensaje });
            }

            return response;
        }

        public async Task PostMarcajeConfirmacion(int usuarioID, MarcajeConfirmacion marcajeConfirmacion)
        {
            await _webApiClient.MarcajesClient.PostMarcajeConfirmacion(usuarioID, marcajeConfirmacion);
        }

        public async Task DeleteUltimoMarcajePersona(int usuarioID, int personaId, WebClient.PCL.Enumerations.eTipoPersona tipoPersona)
        {
            // The person type enum is sent as its integer value.
            await _webApiClient.MarcajesClient.DeleteUltimoMarcajePersona(usuarioID, personaId, (int)tipoPersona);
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, so only one message is returned. A
        /// null or empty comment passes; a 201-character comment fails with COMENTARIO_MAX_LENGTH,
        /// while exactly 200 characters passes.
        /// </summary>
        private bool ValidarMarcaje(MarcajeRequest pMarcaje, out string mensaje)
        {
            bool resultado = true;
            mensaje = string.Empty;

            if (resultado && !string.IsNullOrEmpty(pMarcaje.Comentario) && pMarcaje.Comentario.Length > 200)
            {
                resultado = false;
                mensaje = Textos.COMENTARIO_MAX_LENGTH;
            }

            if (resultado)
            {
                // A punch without an explicit Fecha must carry coordinates. For example, Fecha =
                // null with Coordenadas = null fails with GEOLOCALIZACION_DESACTIVADA, while a set
                // Fecha with no coordinates passes.
                if (!pMarcaje.Fecha.HasValue && pMarcaje.Coordenadas == null)
                {
                    resultado = false;
                    mensaje = Textos.GEOLOCALIZACION_DESACTIVADA;
                }
            }

            return resultado;
        }

        /// <summary>
        /// Only the 200-character comment limit is enforced for updates; unlike ValidarMarcaje,
        /// missing coordinates are not rejected.
        /// </summary>
        private bool ValidarMarcajeUpdate(MarcajeUpdateRequest pMarcaje, out string mensaje)
        {
            bool resultado = true;
            mensaje = string.Empty;

            if (resultado && !string.IsNullOrEmpty(pMarcaje.Comentario) && pMarcaje.Comentario.Length > 200)
            {
                resultado = false;
                mensaje = Textos.COMENTARIO_MAX_LENGTH;
            }

            return resultado;
        }

        /// <summary>
        /// Maps the request onto the Marcaje wire model: UsuarioId becomes UID and SentidoDePasoId
        /// becomes SentidoId, and a null Fecha is carried through as null.
        /// </summary>
        private Marcaje ObtenerMarcaje(MarcajeRequest pMarcaje)
        {
            return new Marcaje()
            {
                UID = pMarcaje.UsuarioId,
                IncidenciaId = pMarcaje.IncidenciaId,
                TareaId = pMarcaje.TareaId,
                Comentario = pMarcaje.Comentario,
                Documento = pMarcaje.Documento,
                SentidoId = pMarcaje.SentidoDePasoId,
                Coordenadas = pMarcaje.Coordenadas,
                Fecha = pMarcaje.Fecha
            };
        }

        /// <summary>
        /// Same mapping as for a new punch, plus IdEtempo and IdMillenium, which travel unchanged
        /// with the PUT. Fecha is a non-nullable DateTime in the update request, so a value is
        /// always sent; it is DateTime.MinValue if the caller left it unset.
        /// </summary>
        private Marcaje ObtenerMarcajeUpdate(MarcajeUpdateRequest pMarcaje)
        {
            return new Marcaje()
            {
                IdEtempo = pMarcaje.IdEtempo,
                IdMillenium = pMarcaje.IdMillenium,
                UID = pMarcaje.UsuarioId,
                IncidenciaId = pMarcaje.IncidenciaId,
                TareaId = pMarcaje.TareaId,
                Comentario = pMarcaje.Comentario,
                Documento = pMarcaje.Documento,
                SentidoId = pMarcaje.SentidoId,
                Coordenadas = pMarcaje.Coordenadas,
                Fecha = pMarcaje.Fecha
            };
        }
    }
}
