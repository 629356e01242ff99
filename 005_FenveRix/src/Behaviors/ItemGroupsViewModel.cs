using System.Collections.Generic;

namespace FenveRix.Behaviors
{
    /// <summary>
    /// Origen de una tabla: sus secciones.
    /// </summary>
    public class ItemGroupsViewModel
    {
        public string Title { get; private set; }

        public List<ItemGroupViewModel> Groups { get; set; }

        public ItemGroupsViewModel(string title)
        {
            Title = title;
        }
    }
}
