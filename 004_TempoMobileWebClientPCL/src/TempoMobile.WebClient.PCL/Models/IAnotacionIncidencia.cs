/*
 * Joins IAnotacion and IRangoFechasConOffset and adds two nullable priorities, so either may be
 * absent.
 */
using TempoMobile.WebClient.PCL.Models;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IAnotacionIncidencia : IAnotacion, IRangoFechasConOffset
    {
        int? Prioridad { get; set; }

        int? PrioridadConcepto { get; set; }
    }
}
