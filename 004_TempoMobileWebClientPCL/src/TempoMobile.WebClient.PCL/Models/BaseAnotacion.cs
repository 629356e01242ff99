using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IAnotacionUsuario
    {
        int Estado { get; set; }
    }
    public interface IAnotacion
    {
        int Id { get; set; }
        int? UsuarioId { get; set; }
        int? PersonaCI { get; set; }
        DateTime FechaSolicitud { get; set; }
        DateTime FechaInicio { get; set; }
        DateTime? FechaFin { get; set; }
        int Estado { get; set; }
        int? Justificado { get; set; }
        string Comentario { get; set; }
        int? DocumentoCI { get; set; }
        int ConceptoId { get; set; }
        string ConceptoNombre { get; set; }
        string ConceptoColor { get; set; }
        string ConceptoNemo { get; set; }
        string Nombre { get; set; }
        string Apellidos { get; set; }
        Documento Documento { get; set; }
        Enumerations.eAplicacion Origen { get; set; }
        bool TieneValidaciones { get; set; }
        bool? PermitirEliminar { get; set; }
        int TipoAnotacion { get; }
        Enumerations.eAplicacion Aplicacion { get; set; }
        IAnotacion ShallowCopy();
    }

    public interface IAnotacionDetalle : IAnotacion
    {
    }

    public interface IHistoricoAnotacion : IAnotacion
    {
    }

    public interface IIncidenciaBase
    {
        string Nemo { get; set; }
        int ConceptoId { get; set; }
        int ConceptoMaestraId { get; set; }
    }

    public interface IAnotacionIncidencia
    {
        int HoraInicio { get; set; }
        int HoraFin { get; set; }
        int OffsetInicio { get; set; }
        int OffsetFin { get; set; }
        int? Prioridad { get; set; }
        int? PrioridadConcepto { get; set; }
    }

    public interface IRangoFechasConOffset : IRangoFechas
    {
        int OffsetInicio { get; set; }
        int OffsetFin { get; set; }
    }

    public interface IRangoFechas
    {
        int HoraInicio { get; set; }
        int HoraFin { get; set; }
    }

    public abstract class BaseAnotacion : IAnotacion
    {
        public int Id { get; set; }

        public int? UsuarioId { get; set; }

        public int? PersonaCI { get; set; }

        public DateTime FechaSolicitud { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime? FechaFin { get; set; }

        public int Estado { get; set; }

        public int? Justificado { get; set; }

        public string Comentario { get; set; }

        public int? DocumentoCI { get; set; }

        public int ConceptoId { get; set; }

        public string ConceptoNombre { get; set; }

        public string ConceptoColor { get; set; }

        public string ConceptoNemo { get; set; }

        public string Nombre { get; set; }

        public string Apellidos { get; set; }

        public Documento Documento { get; set; }

        public Enumerations.eAplicacion Origen { get; set; }

        public bool TieneValidaciones { get; set; }
        public bool? PermitirEliminar { get; set; }
        public abstract int TipoAnotacion { get; }
        public abstract Enumerations.eAplicacion Aplicacion { get; set; }
        public DateTime Date { get; set; }
        public IAnotacion WithDate(DateTime date)
        {
            Date = date;
            return this;
        }
        public abstract IAnotacion ShallowCopy();
    }
}
