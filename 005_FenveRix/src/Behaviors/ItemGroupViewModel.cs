using System.Collections.Generic;

namespace FenveRix.Behaviors
{
    /// <summary>
    /// Sección de una tabla: un título y sus elementos.
    /// </summary>
    public class ItemGroupViewModel : List<IItemViewModel>
    {
        public string Title { get; private set; }

        public ItemGroupViewModel(string title, IEnumerable<IItemViewModel> items) : base(items)
        {
            Title = title;
        }
    }
}
