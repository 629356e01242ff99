using System.Collections.Generic;

namespace TempoMobile.Models.PersonasPresentes
{
    /// <summary>
    /// Una página de personas de un punto de reunión y los totales de presentes y confirmadas.
    /// </summary>
    public class PersonaPresenteDTO
    {
        public IList<PersonaPresente> Personas { get; set; }
        public int PersonasPresentes { get; set; }
        public int PersonasConfirmadas { get; set; }
    }
}
