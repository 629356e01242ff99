/*
 * Describes paging with a page number, page count, total, sort direction and sort field name; the
 * same type serves both the list requests and the list responses.
 */
namespace TempoMobile.WebClient.PCL.Models
{
    public class PagedCriteria
    {
        public int Page { get; set; }

        public int PageCount { get; set; }

        public int Total { get; set; }

        public bool IsAscending { set; get; }

        public string SortFieldName { get; set; }
    }
}
