/*
 * Holds one clock record with its identifiers, direction, date, optional coordinates, incidence,
 * task, comment, document, state and validation fields, origin and history. The incidence and the
 * task are each carried as an id plus a display name, and each has a flag that disables it.
 */
using System;
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{

    public class Marcaje
    {
        /// <summary>
        /// This is a length limit for Comentario; the Comentario setter does not apply it.
        /// </summary>
        public const int COMENTARIO_MAX_SIZE = 200;

        /// <summary>
        /// IdEtempo and IdMillenium are independent nullable ids, so either or both may be null.
        /// </summary>
        public int? IdEtempo { get; set; }

        public int? IdMillenium { get; set; }

        public int UID { get; set; }

        public int? PersonaCI { get; set; }

        public int SentidoId { get; set; }

        public DateTime? Fecha { get; set; }

        public GeoLocalizacionModel Coordenadas { get; set; }

        public int? IncidenciaId { get; set; }
        public string IncidenciaNombre { get; set; }

        public int? TareaId { get; set; }
        public string TareaNombre { get; set; }

        public string Comentario { get; set; }

        public Documento Documento { get; set; }

        public int Estado { get; set; }
        public int Justificable { get; set; }
        public int? Justificado { get; set; }
        public string ColorEstadoMarcaje { get; set; }
        public bool Manual { get; set; }
        public DateTime? FechaSolicitud { get; set; }
        public IEnumerable<HistoricoAnotacion> Historico { get; set; }

        public Enumerations.eAplicacion Origen { get; set; }
        public bool DeshabilitarIncidencia { get; set; }
        public bool DeshabilitarTarea { get; set; }
    }
}
