/*
 * Describes a person's most recent clock record: id, date, optional direction, the incidence,
 * terminal and task names, and a geolocation flag with optional latitude, longitude and precision.
 */
using System;

namespace TempoMobile.WebClient.PCL.Models
{
    public class UltimoMarcaje
    {
        public int Id { get; set; }

        public DateTime Fecha { get; set; }

        public int? SentidoPaso { get; set; }

        public string Incidencia { set; get; }

        public string Terminal { get; set; }

        public string Tarea { get; set; }

        public bool MarcajeGeolocalizado { set; get; }

        public double? Latitud { set; get; }

        public double? Longitud { set; get; }

        public int? Precision { set; get; }
    }
}
