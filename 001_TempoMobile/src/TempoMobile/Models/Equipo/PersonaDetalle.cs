/*
 * Extends Persona with contact lists, incidence notes, the actual schedule and the last clock-in;
 * UltimoMarcajeString yields an empty string instead of null when there is no last clock-in.
 */
using System.Collections.Generic;

namespace TempoMobile.Models.Equipo
{
    public class PersonaDetalle : Persona
    {
        public IEnumerable<string> Emails { get; set; }
        public IEnumerable<string> TelefonosMovil { get; set; }
        public IEnumerable<string> TelefonosEmpresa { get; set; }
        public AnotacionIncidencia AnotacionIncidencia { get; set; }
        public IEnumerable<AnotacionIncidenciaPorHoras> AnotacionesIncideciaPorHoras { get; set; }
        public string HorarioReal { get; set; }
        public UltimoMarcaje UltimoMarcaje { get; set; }

        public string UltimoMarcajeString => UltimoMarcaje?.Detalle ?? string.Empty;
    }
}
