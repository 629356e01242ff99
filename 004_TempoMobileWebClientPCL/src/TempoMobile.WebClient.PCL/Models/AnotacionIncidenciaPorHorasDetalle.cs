/*
 * Holds the detailed type 11 hourly incidence annotation. It adds to the base annotation the date,
 * the hour range with offsets, the creator, persistence data, mails, the assigned validator and
 * the history. Aplicacion is an ordinary stored property here, while the two priority properties
 * ignore assignment and return their private fields.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class AnotacionIncidenciaPorHorasDetalle : BaseAnotacionDetalle, IAnotacionIncidencia, IAnotacion, IRangoFechasConOffset, IRangoFechas
    {
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }
        public DateTime Fecha { get; set; }
        public int CreadorId { get; set; }
        public int TipoCreador { get; set; }
        public DateTime? PersistidoEn { get; set; }
        public string PersistidoPor { get; set; }
        public string Mails { get; set; }
        public int? ValidadorAsignadoId { get; set; }
        private int? prioridad;
        /// <summary>
        /// Deserialising or copying a value into Prioridad leaves it unchanged, because the setter
        /// body is empty.
        /// </summary>
        public int? Prioridad
        {
            get => prioridad;
            set { }
        }
        private int? prioridadConcepto;
        public int? PrioridadConcepto
        {
            get => prioridadConcepto;
            set { }
        }

        public override int TipoAnotacion => 11;

        public override Enumerations.eAplicacion Aplicacion { get; set; }

        /// <summary>
        /// The copy and the original share the same Historico and Documento references.
        /// </summary>
        public override IAnotacion ShallowCopy()
        {
            return (AnotacionIncidenciaPorHorasDetalle)MemberwiseClone();
        }
    }
}
