/*
 * Picks the cell template for each calendar day item: days whose model is flagged disabled get a
 * DisabledDayCell template, all others a DayCell template. Both templates are built once and
 * reused.
 */
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
    public class DayTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate EnabledTemplate;
        private readonly DataTemplate DisabledTemplate;
        public DayTemplateSelector()
        {
            EnabledTemplate = new DataTemplate(typeof(DayCell));
            DisabledTemplate = new DataTemplate(typeof(DisabledDayCell));
        }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Items must be DayDataModel instances, since the result of the as-cast is
            // dereferenced directly.
            if (!(item as DayDataModel).Disabled)
                return EnabledTemplate;
            else
                return DisabledTemplate;
        }
    }
}
