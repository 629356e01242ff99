/*
 * Holds a contact person of someone present: id, first name, surnames and mobile phone numbers.
 */
using System.Collections.Generic;

namespace TempoMobile.Models.PersonasPresentes
{
    public class PersonaPresenteContacto
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public IEnumerable<string> TelefonosMovil { get; set; }
    }
}
