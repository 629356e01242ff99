using FenveRix.Views;
using Xamarin.Forms;

namespace TempoMobile.Views.Anotaciones
{
    /// <summary>
    /// Filtro de la agenda: lista de incidencias que se muestran (FiltroAnotacionesCell) y botón para marcarlas o desmarcarlas todas.
    /// </summary>
    public class FiltroAnotacionesPage : BaseContentPage
    {
        public FiltroAnotacionesPage() : base()
        {
            // These bindings use string paths. The view model must expose Title, ToolbarItemIcon,
            // ChangeFilterStateCommand and Incidencias under exactly these names.
            this.SetBinding(TitleProperty, "Title");

            var changeFilterStateToolbarItem = new ToolbarItem();
            changeFilterStateToolbarItem.SetBinding(MenuItem.IconProperty, "ToolbarItemIcon");
            changeFilterStateToolbarItem.SetBinding(MenuItem.CommandProperty, "ChangeFilterStateCommand");
            this.ToolbarItems.Add(changeFilterStateToolbarItem);

            var incidenciasList = new ListView
            {
                ItemTemplate = new DataTemplate(typeof(FiltroAnotacionesCell)),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            incidenciasList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "Incidencias");
            // The selection is cleared at once so rows never stay highlighted. Clearing it raises
            // ItemSelected again, this time with a null item.
            incidenciasList.ItemSelected += (sender, e) => ((ListView)sender).SelectedItem = null;

            Content = incidenciasList;
        }
    }
}
