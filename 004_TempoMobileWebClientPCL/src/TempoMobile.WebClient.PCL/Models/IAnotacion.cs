/*
 * Describes an IAnotacion entry: who it concerns, its request, start and optional end dates,
 * state, comment, attached Documento, concept display fields and origin. TipoAnotacion and
 * Aplicacion have no setter here, so the implementing type decides them, while Origen can be set.
 */
using System;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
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

        int? DocumentoCI { get; set; }

        string Comentario { get; set; }

        Documento Documento { get; set; }

        int TipoAnotacion { get; }

        eAplicacion Aplicacion { get; }

        eAplicacion Origen { get; set; }

        int ConceptoId { get; set; }

        string ConceptoNombre { get; set; }

        string ConceptoColor { get; set; }

        string ConceptoNemo { get; set; }

        string Nombre { get; set; }

        string Apellidos { get; set; }

        bool TieneValidaciones { get; set; }

        bool? PermitirEliminar { get; set; }

        DateTime Date { get; set; }

        IAnotacion WithDate(DateTime date);

        /// <summary>
        /// Returns the interface type, so callers need a cast to reach members of the implementing
        /// class.
        /// </summary>
        IAnotacion ShallowCopy();

    }
}
