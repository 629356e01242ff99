/*
 * Extends PersonaPresente with e-mails, phones, the last clock-in and contact people;
 * UltimoMarcajeString falls back to an empty string when no last clock-in is set.
 */
using System.Collections.Generic;
using TempoMobile.Models.Equipo;

namespace TempoMobile.Models.PersonasPresentes
{
    public class PersonaPresenteDetalle : PersonaPresente
    {
        public IEnumerable<string> Emails { get; set; }
        public IEnumerable<string> TelefonosMovil { get; set; }
        public IEnumerable<string> TelefonosEmpresa { get; set; }
        public UltimoMarcaje UltimoMarcaje { get; set; }
        public IEnumerable<PersonaPresenteContacto> PersonasDeContacto { get; set; }

        public string UltimoMarcajeString => UltimoMarcaje?.Detalle ?? string.Empty;
    }
}
