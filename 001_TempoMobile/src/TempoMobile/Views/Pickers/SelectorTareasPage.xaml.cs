/*
 * Presents Tarea items in a searchable list set up with element recycling, "Nombre" and true. Each
 * row is an SMTextCell showing Nombre in the theme text colour, the same as the start-page and
 * incidence pickers except for the item type.
 */
using Xamarin.Forms;

using TempoMobile.Core.Models;
using TempoMobile.Views.Base;
using FenveRix.Extensions;
using TempoMobile.Views.Cells;

namespace TempoMobile.Views
{
    public class SelectorTareasPage : BaseSearchListPage<Tarea>
    {
        public SelectorTareasPage() : base(ListViewCachingStrategy.RecycleElement, "Nombre", true)
        { }

        public override DataTemplate GetDataTemplate()
        {
            return new DataTemplate(typeof(SMTextCell))
            {
                Bindings =
                {
                    { TextCell.TextProperty, new Binding("Nombre") },
                },

                Values =
                {
                    { TextCell.TextColorProperty, ColorExtensions.TextColor() }
                }
            };
        }
    }
}
