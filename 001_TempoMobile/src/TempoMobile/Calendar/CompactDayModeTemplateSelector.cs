/*
 * Chooses the cell template for each calendar day: items whose Disabled flag is false get
 * CompactDayCell, and the rest get CompactDisabledDayCell.
 */
using Xamarin.Forms;

namespace TempoMobile.Calendar
{
    public class CompactDayModeTemplateSelector : DataTemplateSelector
    {
        readonly DataTemplate EnabledTemplate;
        readonly DataTemplate DisabledTemplate;

        /// <summary>
        /// Both templates are built once here, so every item shares the same two instances.
        /// </summary>
        public CompactDayModeTemplateSelector()
        {
            this.EnabledTemplate = new DataTemplate(typeof(CompactDayCell));
            this.DisabledTemplate = new DataTemplate(typeof(CompactDisabledDayCell));
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var itm = item as DayDataModel;

            if (itm.Disabled == false)
                return EnabledTemplate;
            else
                return DisabledTemplate;
        }

    }
}
