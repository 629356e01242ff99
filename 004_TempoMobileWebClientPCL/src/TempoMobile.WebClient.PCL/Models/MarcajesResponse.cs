/*
 * Packs a set of clock records with a flag. The constructor maps cumpleRequisitosValidacion onto
 * ShowHistory, and both properties stay writable afterwards.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public class MarcajesResponse
    {
        public MarcajesResponse(IEnumerable<Marcaje> marcajes, bool cumpleRequisitosValidacion)
        {
            Marcajes = marcajes;
            ShowHistory = cumpleRequisitosValidacion;
        }

        public bool ShowHistory { get; set; }
        public IEnumerable<Marcaje> Marcajes { get; set; }
    }
}
