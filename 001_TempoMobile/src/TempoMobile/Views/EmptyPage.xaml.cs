/*
 * Shows a page with no controls: the constructor calls CrearLayout, which sets Content to a
 * ScrollView holding an empty, padded StackLayout.
 */
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class EmptyPage : BaseContentPage
    {
        public EmptyPage()
        {
            CrearLayout();
        }

        /// <summary>
        /// Each call replaces Content with a new, empty scroll view and stack.
        /// </summary>
        protected void CrearLayout()
        {
            var layout_principal = new StackLayout
            {
                Padding = 10,
                Spacing = 5,                
                VerticalOptions = LayoutOptions.StartAndExpand,
            };

            Content = new ScrollView
            {
                Content = layout_principal
            };
        }
                          
    }
}
