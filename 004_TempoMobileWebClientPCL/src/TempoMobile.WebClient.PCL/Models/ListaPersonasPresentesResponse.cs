/*
 * Returns a page of present people with the counts of those present and of those confirmed, plus
 * the paging criteria for that page.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public class ListaPersonasPresentesResponse
    {
        public IEnumerable<PersonaPresente> Personas { get; set; }

        public int PersonasPresentes { get; set; }

        public int PersonasConfirmadas { get; set; }

        public PagedCriteria PagedCriteria { get; set; }
    }
}
