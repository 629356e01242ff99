/*
 * Defines one searchable picker for Incidencia and its subtypes. The generic base fixes the row
 * layout and the search setup, and three closed subclasses give concrete page types for
 * Incidencia, IncidenciaDiaria and IncidenciaPorHoras.
 */
using TempoMobile.Core.Models;
using TempoMobile.Views.Base;
using FenveRix.Extensions;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public abstract class BaseSelectorIncidencesPage<T> : BaseSearchListPage<T> where T : Incidencia
    {
        /// <summary>
        /// Passes element recycling, "Nombre" and true to the search list base.
        /// </summary>
        public BaseSelectorIncidencesPage() : base(ListViewCachingStrategy.RecycleElement, "Nombre", true)
        { }

        /// <summary>
        /// Rows show only Nombre, in the theme text colour and with no detail line, whatever T is.
        /// </summary>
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

    public class SelectorIncidencesPage : BaseSelectorIncidencesPage<Core.Models.Incidencia>
    {
        public SelectorIncidencesPage() : base()
        { }
    }

    public class SelectorIncidencesDiariasPage : BaseSelectorIncidencesPage<Core.Models.IncidenciaDiaria>
    {
        public SelectorIncidencesDiariasPage() : base()
        { }
    }

    public class SelectorIncidencesPorHorasPage : BaseSelectorIncidencesPage<Core.Models.IncidenciaPorHoras>
    {
        public SelectorIncidencesPorHorasPage() : base()
        { }
    }
}
