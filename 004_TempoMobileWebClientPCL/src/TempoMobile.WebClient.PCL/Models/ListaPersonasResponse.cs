/*
 * Returns a sequence of Persona items together with their paging criteria.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public class ListaPersonasResponse
    {
        public IEnumerable<Persona> Personas { get; set; }

        public PagedCriteria PagedCriteria { get; set; }
    }
}
