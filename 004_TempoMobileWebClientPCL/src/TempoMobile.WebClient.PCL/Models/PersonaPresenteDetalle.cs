/*
 * Derives from PersonaDetalle rather than PersonaPresente, so it declares TipoPersona again and
 * adds the contact people.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    using Enumerations;
    public class PersonaPresenteDetalle : PersonaDetalle
    {
        public eTipoPersona TipoPersona { get; set; }

        public IEnumerable<PersonaPresenteContacto> PersonasDeContacto { get; set; }
    }
}
