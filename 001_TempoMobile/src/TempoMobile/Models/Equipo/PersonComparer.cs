using System;
using System.Collections.Generic;

namespace TempoMobile.Models.Equipo
{
    /// <summary>
    /// Ordena las personas por nombre completo.
    /// </summary>
    public class PersonComparer : IComparer<IPersona>
    {
        public int Compare(IPersona x, IPersona y)
        {
            return string.Compare(x?.CompleteName, y?.CompleteName, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
