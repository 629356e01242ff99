/*
 * Carries a text filter and paging criteria for a request that lists people.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class ListaPersonasRequestContent
    {

        public string TextFilter { get; set; }

        public PagedCriteria PagedCriteria { get; set; }
    }
}
