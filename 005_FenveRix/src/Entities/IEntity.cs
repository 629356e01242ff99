/*
 * Marker interface with no members that repository entity types must implement.
 */
namespace FenveRix.Entities
{
    public interface IEntity
    {
    }
}
