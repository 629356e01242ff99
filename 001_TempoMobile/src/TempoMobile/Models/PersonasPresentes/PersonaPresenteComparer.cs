using System;
using System.Collections.Generic;

namespace TempoMobile.Models.PersonasPresentes
{
    /// <summary>
    /// Ordena las personas presentes por nombre completo.
    /// </summary>
    public class PersonaPresenteComparer : IComparer<PersonaPresente>
    {
        public int Compare(PersonaPresente x, PersonaPresente y)
        {
            return string.Compare(x?.CompleteName, y?.CompleteName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
