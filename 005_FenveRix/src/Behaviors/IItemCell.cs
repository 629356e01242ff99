/*
 * Contract for a table cell model, with a settable string Identificador.
 */
namespace FenveRix.Behaviors
{
    public interface IItemCell
    {
        string Identificador { get; set; }
    }
}
