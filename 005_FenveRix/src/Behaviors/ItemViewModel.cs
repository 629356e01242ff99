using System;

namespace FenveRix.Behaviors
{
    /// <summary>
    /// Elemento de una tabla: el modelo de la celda y el tipo de celda que lo muestra.
    /// </summary>
    public class ItemViewModel<T> : IItemViewModel where T : IItemCell
    {
        public string Title { get; private set; }

        public T Item { get; private set; }

        public Type CellType { get; private set; }

        IItemCell IItemViewModel.Item => Item;

        public ItemViewModel(string title, T item, Type cellType)
        {
            Title = title;
            Item = item;
            CellType = cellType;
        }
    }
}
