/*
 * Empty abstract base that gives subclasses the IEntity interface.
 */
namespace FenveRix.Entities
{
    public abstract class Entity : IEntity
    {
        protected Entity()
        {
        }
    }
}
