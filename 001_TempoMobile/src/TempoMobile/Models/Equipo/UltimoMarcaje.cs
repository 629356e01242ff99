/*
 * Holds a person's last clock-in, including optional geolocation, and formats it as one line of
 * text.
 */
using System;
using TempoMobile.WebClient.PCL.Models;
using static TempoMobile.Core.TMSettings;

namespace TempoMobile.Models.Equipo
{
    public class UltimoMarcaje
    {
        public int Id { get; set; }
        public DateTime Fecha { get; set; }
        public int? SentidoPaso { get; set; }
        public string Incidencia { get; set; }
        public string Terminal { get; set; }
        public string Tarea { get; set; }
        public bool MarcajeGeolocalizado { get; set; }
        public double? Latitud { get; set; }
        public double? Longitud { get; set; }
        public int? Precision { get; set; }

        /// <summary>
        /// Fecha, hora y sentido del marcaje: "dd/MM/yyyy HH:mm Entrada".
        /// </summary>
        public string Detalle
        {
            get
            {
                // Directions other than Entrada or Salida, null included, give no word, and Trim
                // drops the trailing space this leaves; the '/' in the format is the current
                // culture's date separator, since no culture is passed.
                string sentido = SentidoPaso == (int)SentidosDePaso.Entrada ? Textos.ENTRADA
                               : SentidoPaso == (int)SentidosDePaso.Salida ? Textos.SALIDA : string.Empty;
                return $"{Fecha:dd/MM/yyyy HH:mm} {sentido}".Trim();
            }
        }
    }
}
