/*
 * Lists marcaje states with explicit values 1 to 7. The four marked EstadoPendiente are not
 * contiguous, so no value range selects exactly them.
 */
using TempoMobile.WebClient.PCL.Attributes;

namespace TempoMobile.WebClient.PCL.Models
{
    /// <summary>
    /// Estado del marcaje.
    /// </summary>
    public enum eEstadoMarcaje
    {
        [EstadoPendiente]
        Pendiente = 1,
        Aprobado = 2,
        Denegado = 3,
        Eliminado = 4,
        [EstadoPendiente]
        PendienteMaximoValidador = 5,
        [EstadoPendiente]
        PendienteMaximoValidadorCadena = 6,
        [EstadoPendiente]
        PendienteEliminado = 7
    }
}
