/*
 * Contract for items that keep a read-write selected flag.
 */
namespace FenveRix.Interfaces
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
