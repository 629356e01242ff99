/*
 * Lists Idioma items in a searchable list page, with each row showing Nombre as the main text and
 * Cultura as the detail line. The base receives element recycling, "Nombre" and false, whereas the
 * other selector pages pass true.
 */
using Xamarin.Forms;

using TempoMobile.Core.Models;
using TempoMobile.Views.Base;
using FenveRix.Extensions;
using TempoMobile.Views.Cells;

namespace TempoMobile.Views
{
    public class SelectorIdiomaPage : BaseSearchListPage<Idioma>
    {
        public SelectorIdiomaPage() : base(ListViewCachingStrategy.RecycleElement, "Nombre", false)
        { }
        
        public override DataTemplate GetDataTemplate()
        {
            return new DataTemplate(typeof(SMTextCell))
            {
                Bindings =
                {
                    { TextCell.TextProperty, new Binding("Nombre") },
                    { TextCell.DetailProperty, new Binding("Cultura") },
                },

                Values =
                {
                    { TextCell.TextColorProperty, ColorExtensions.TextColor() },
                    { TextCell.DetailColorProperty, ColorExtensions.TextColorGrayDarker() },
                }
            };
        }
    }
}
