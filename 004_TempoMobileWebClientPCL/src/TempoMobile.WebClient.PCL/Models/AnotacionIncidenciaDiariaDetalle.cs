/*
 * Carries the detailed form of a type 7 daily incidence annotation. It holds the date, the hour
 * range with offsets, the creator and persistence data, the priorities, the notification mails,
 * the assigned validator and the inherited history.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class AnotacionIncidenciaDiariaDetalle : BaseAnotacionDetalle
    {
        public DateTime Fecha { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }
        public int CreadorId { get; set; }
        public int TipoCreador { get; set; }
        public DateTime? PersistidoEn { get; set; }
        public string PersistidoPor { get; set; }

        public int? Prioridad { get; set; }
        public bool PrioridadFestivo { get; set; }
        public bool PrioridadVacaciones { get; set; }
        public int? PrioridadConcepto { get; set; }

        public string Mails { get; set; }
        public int? ValidadorAsignadoId { get; set; }

        public override int TipoAnotacion => 7;

        /// <summary>
        /// Unlike AnotacionIncidenciaDiaria, Aplicacion here is stored as assigned, and it stays at
        /// the enum's zero value when nothing sets it.
        /// </summary>
        public override Enumerations.eAplicacion Aplicacion { get; set; }

        public override IAnotacion ShallowCopy()
        {
            // This is a shallow copy: Historico and Documento remain shared with the original
            // rather than duplicated.
            return (AnotacionIncidenciaDiariaDetalle)MemberwiseClone();
        }

    }
}
