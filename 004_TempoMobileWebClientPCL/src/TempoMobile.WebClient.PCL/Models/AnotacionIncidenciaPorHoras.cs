/*
 * Defines two hourly incidence annotations, both with type code 11, that differ in the application
 * they report: eTempo for one and Millenium for the other. The eTempo variant also carries the
 * date, creator, persistence, mail and validator fields. In both classes the getter fixes
 * Aplicacion, and the priority properties read private fields that their setters never write.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{


    /// <summary>
    /// TipoAnotacion alone cannot tell this class from AnotacionIncidenciaPorHoras, since both
    /// return 11; Aplicacion or the runtime type does.
    /// </summary>
    public class AnotacionEtempoIncidenciaPorHoras : BaseAnotacion, IAnotacionIncidencia, IAnotacion, IRangoFechasConOffset, IRangoFechas
    {
        public override int TipoAnotacion => 11;

        private Enumerations.eAplicacion _aplicacion;
        public override Enumerations.eAplicacion Aplicacion
        {
            // Whatever is assigned, including by a deserialiser, the getter returns eTempo.
            get => Enumerations.eAplicacion.eTempo;
            set => _aplicacion = Enumerations.eAplicacion.eTempo;
        }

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
        /// The setter body is empty, so assigned values are discarded and Prioridad keeps returning
        /// the private field, which starts as null.
        /// </summary>
        public int? Prioridad
        {
            get => prioridad;
            set { }
        }
        private int? prioridadConcepto;
        /// <summary>
        /// Behaves like Prioridad: assignments are ignored and the getter returns the private
        /// field.
        /// </summary>
        public int? PrioridadConcepto
        {
            get => prioridadConcepto;
            set { }
        }

        public override IAnotacion ShallowCopy()
        {
            // Copies fields one level deep; strings and Documento are shared with the original.
            return (AnotacionEtempoIncidenciaPorHoras)MemberwiseClone();
        }

    }

    public class AnotacionIncidenciaPorHoras : BaseAnotacion, IAnotacionIncidencia, IAnotacion, IRangoFechasConOffset, IRangoFechas
    {
        public override int TipoAnotacion => 11;

        private Enumerations.eAplicacion _aplicacion;
        public override Enumerations.eAplicacion Aplicacion {
            // Always reports Millenium, regardless of the value assigned.
            get => Enumerations.eAplicacion.Millenium;
            set => _aplicacion = Enumerations.eAplicacion.Millenium; 
        }

        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }
        private int? prioridad;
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

        public override IAnotacion ShallowCopy()
        {
            return (AnotacionIncidenciaPorHoras)MemberwiseClone();
        }
    }
}
