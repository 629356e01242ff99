/*
 * Carries a request for present people: a confirmation-state filter, a free-text filter and paging
 * criteria.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    using Enumerations;

    public class ListaPersonasPresentesRequestContent
    {
        public eEstadoConfirmacion EstadoConfirmacion { get; set; }

        public string TextFilter { get; set; }

        public PagedCriteria PagedCriteria { get; set; }
    }
}
