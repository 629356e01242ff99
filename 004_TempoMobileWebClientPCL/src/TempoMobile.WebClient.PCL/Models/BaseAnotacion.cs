/*
 * Declares the shared shape of every annotation: identifiers, dates, state, comment, concept and
 * person data, and an attached document. Each subclass supplies TipoAnotacion as a constant code,
 * decides whether Aplicacion is fixed or stored, and implements ShallowCopy with MemberwiseClone.
 * WithDate sets Date on the instance itself, so a shared annotation should be copied with
 * ShallowCopy before its date is changed.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IAnotacionUsuario
    {
        int Estado { get; set; }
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

        /// <summary>
        /// Origen is stored independently of Aplicacion, and nothing here keeps the two in step.
        /// </summary>
        public Enumerations.eAplicacion Origen { get; set; }

        public bool TieneValidaciones { get; set; }
        public bool? PermitirEliminar { get; set; }
        /// <summary>
        /// The codes used by the subclasses shown are 1 for MarcajeEtempo, 7 for daily incidences
        /// and 11 for hourly ones.
        /// </summary>
        public abstract int TipoAnotacion { get; }
        public abstract Enumerations.eAplicacion Aplicacion { get; set; }
        public DateTime Date { get; set; }
        /// <summary>
        /// Returns this instance, not a copy. For example, a.ShallowCopy().WithDate(d) leaves
        /// a.Date untouched, while a.WithDate(d) changes it.
        /// </summary>
        public IAnotacion WithDate(DateTime date)
        {
            Date = date;
            return this;
        }
        public abstract IAnotacion ShallowCopy();
    }
}
