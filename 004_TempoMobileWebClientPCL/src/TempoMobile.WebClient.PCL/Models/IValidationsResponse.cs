/*
 * Pairs a settable sequence of annotations with its paging criteria.
 */
using System.Collections.Generic;

namespace TempoMobile.WebClient.PCL.Models
{
    public interface IValidationsResponse
    {
        IEnumerable<IAnotacion> Annotations { get; set; }

        PagedCriteria PagedCriteria { get; set; }
    }
}
