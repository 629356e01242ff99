/*
 * Holds one incidence name with a start date and an optional end date, the end being null when
 * none is set.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class AnotacionIncidencia
    {
        public string Incidencia { get; set; }

        public DateTime FechaInicio { get; set; }

        public DateTime? FechaFin { get; set; }
    }
}
