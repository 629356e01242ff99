/*
 * Extends the base annotation with a history list that the detail annotation types inherit.
 */
using System.Collections.Generic;
using TempoMobile.WebClient.PCL.Enumerations;

namespace TempoMobile.WebClient.PCL.Models
{
    public abstract class BaseAnotacionDetalle : BaseAnotacion, IAnotacionDetalle
    {
        public IEnumerable<HistoricoAnotacion> Historico { get; set; }

    }
}
