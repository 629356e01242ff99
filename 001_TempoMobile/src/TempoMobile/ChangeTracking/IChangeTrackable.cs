/*
 * Contract for objects keeping an OriginalData dictionary and an eChangeStatus value.
 */
using System.Collections.Generic;

namespace TempoMobile.ChangeTracking
{
    public interface IChangeTrackable
    {
        Dictionary<string, object> OriginalData { get; }
        eChangeStatus ChangeTrackingStatus { get; set; }
    }
}
