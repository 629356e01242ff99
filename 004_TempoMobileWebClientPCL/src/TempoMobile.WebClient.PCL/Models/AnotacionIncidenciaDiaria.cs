/*
 * Models a daily incidence annotation with type code 7. Its Aplicacion always reads as Millenium.
 * It carries priority values and flags, plus start and end hours with offsets, on top of the
 * shared annotation fields.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class AnotacionIncidenciaDiaria : BaseAnotacion, IAnotacionIncidencia, IAnotacion, IRangoFechasConOffset, IRangoFechas
    {
        public override int TipoAnotacion => 7;

        private Enumerations.eAplicacion _aplicacion;
        public override Enumerations.eAplicacion Aplicacion {
            // The getter ignores whatever is assigned, so every instance reports Millenium, even
            // after a deserialiser has set another value.
            get => Enumerations.eAplicacion.Millenium;
            set => _aplicacion = Enumerations.eAplicacion.Millenium; 
        }

        public int? Prioridad { get; set; }
        public bool PrioridadFestivo { get; set; }
        public bool PrioridadVacaciones { get; set; }
        public int? PrioridadConcepto { get; set; }

        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }

        public override IAnotacion ShallowCopy()
        {
            // MemberwiseClone copies fields one level deep, so the copy shares reference members
            // such as Documento and strings with the original.
            return (AnotacionIncidenciaDiaria)MemberwiseClone();
        }
    }
}
