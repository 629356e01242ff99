/*
 * Wraps a sequence of PuntoReunion items as a response.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public class ListaPuntosReunionResponse
    {
        public IEnumerable<PuntoReunion> PuntosReunion { get; set; }
    }
}
