using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Resources;
using TempoMobile.Views.Cells;
using TempoMobile.Views.Templates;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class EmptyPage : BaseContentPage
    {
        public EmptyPage()
        {
            CrearLayout();
        }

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
