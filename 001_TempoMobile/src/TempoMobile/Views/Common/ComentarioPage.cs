/*
 * Shows the bound item's Comentario text in one medium-size dark gray label, padded by 20 units
 * and stretched to the page height.
 */
using FenveRix.Extensions;
using FenveRix.Views;
using Xamarin.Forms;

namespace TempoMobile.Views.Common
{
	public class ComentarioPage : BaseContentPage
	{
		public ComentarioPage()
		{
            var label = new Label
            {
                VerticalOptions=LayoutOptions.FillAndExpand,
                FontSize=Device.GetNamedSize(NamedSize.Medium,typeof(Label)),
                BackgroundColor=Color.Transparent,
                TextColor=Color.Gray.Darker()
            };
            // Reads from the page's BindingContext, so the caller must give the page an object
            // with a Comentario property for any text to appear.
            label.SetBinding(Label.TextProperty, "Comentario",BindingMode.TwoWay);

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding=20,
                Children =
                {
                    label
                }
            };
		}
	}
}
