/*
 * Adds a settable Historico sequence of HistoricoAnotacion entries to every IAnotacion member.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IAnotacionDetalle : IAnotacion
    {
        IEnumerable<HistoricoAnotacion> Historico { get; set; }
    }
}
