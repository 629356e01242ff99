/*
 * Extends Persona with contact emails and phone numbers, a single incidence annotation, a sequence
 * of hourly incidence annotations, the HorarioReal text and the last clock record. Every
 * collection here is a plain IEnumerable that may be null until it is filled.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public class PersonaDetalle : Persona
    {
        public IEnumerable<string> Emails { get; set; }

        public IEnumerable<string> TelefonosMovil { get; set; }

        public IEnumerable<string> TelefonosEmpresa { get; set; }

        public AnotacionIncidencia AnotacionIncidencia { get; set; }

        public IEnumerable<AnotacionIncidenciaPorHorasEquipoBloc> AnotacionesIncideciaPorHoras { get; set; }

        public string HorarioReal { get; set; }

        public UltimoMarcaje UltimoMarcaje { get; set; }
    }
}
