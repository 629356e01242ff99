/*
 * Holds an hourly incidence: its name, start and optional end dates, start and end hours, and two
 * offsets.
 */
using System;

namespace TempoMobile.Models.Equipo
{
    public class AnotacionIncidenciaPorHoras
    {
        public string Incidencia { get; set; }
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public int HoraInicio { get; set; }
        public int HoraFin { get; set; }
        public int OffsetInicio { get; set; }
        public int OffsetFin { get; set; }
    }
}
