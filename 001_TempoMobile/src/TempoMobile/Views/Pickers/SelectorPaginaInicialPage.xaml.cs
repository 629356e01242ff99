/*
 * Presents eMenuTMModel entries in a searchable list set up with element recycling, "Nombre" and
 * true. Each row is an SMTextCell showing Nombre in the theme text colour, with no detail line.
 */
using Xamarin.Forms;

using TempoMobile.Models;
using TempoMobile.Views.Base;
using FenveRix.Extensions;
using TempoMobile.Views.Cells;

namespace TempoMobile.Views
{
    public class SelectorPaginaInicialPage : BaseSearchListPage<eMenuTMModel>
    {
        public SelectorPaginaInicialPage() : base(ListViewCachingStrategy.RecycleElement, "Nombre", true)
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
