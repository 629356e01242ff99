/*
 * The four values an IChangeTrackable reports: Unchanged, Added, Changed, Deleted.
 */
namespace TempoMobile.ChangeTracking
{
    public enum eChangeStatus
    {
        Unchanged,
        Added,
        Changed,
        Deleted
    }
}
