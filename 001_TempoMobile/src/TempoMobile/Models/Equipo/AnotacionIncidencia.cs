/*
 * Holds an incidence name with a start date and an optional end date.
 */
using System;

namespace TempoMobile.Models.Equipo
{
    public class AnotacionIncidencia
    {
        public string Incidencia { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
    }
}
