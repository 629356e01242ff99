/*
 * Request shapes that MarcajesService validates and then copies field by field into a Marcaje.
 * MarcajeRequest describes a new punch sent by RealizarMarcajeAsync, and MarcajeUpdateRequest
 * describes an edit sent by UpdateMarcaje; both keep the comment to at most 200 characters.
 */
using System;
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.Core.Services.Interfaces
{
    public class MarcajeRequest
    {
        public int UsuarioId { get; set; }
        public int? IncidenciaId { get; set; }
        public int? TareaId { get; set; }
        public string Comentario { get; set; }
        public GeoLocalizacionModel Coordenadas { get; set; }
        public int SentidoDePasoId { get; set; }

        /// <summary>
        /// When this is null, the service's validation requires Coordenadas to be set; with a
        /// value, the coordinates may be omitted.
        /// </summary>
        public Nullable<DateTime> Fecha { get; set; }

        public Documento Documento { get; set; }
    }

    public class MarcajeUpdateRequest
    {
        public int? IdEtempo { get; set; }
        public int? IdMillenium { get; set; }
        public int UsuarioId { get; set; }
        public int SentidoId { get; set; }
        public DateTime Fecha { get; set; }
        public int? IncidenciaId { get; set; }
        public int? TareaId { get; set; }
        public string Comentario { get; set; }
        public Documento Documento { get; set; }
        public GeoLocalizacionModel Coordenadas { get; set; }
    }
}
