/*
 * Pairs a cell model with the cell Type used to choose its template.
 */
using System;

namespace FenveRix.Behaviors
{
    public interface IItemViewModel
    {
        IItemCell Item { get; }

        Type CellType { get; }
    }
}
