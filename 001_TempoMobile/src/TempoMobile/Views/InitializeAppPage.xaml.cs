/*
 * Fills the whole page with one empty StackLayout painted in the app's main color, with no other
 * content.
 */
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views
{    
    public class InitializeAppPage : ContentPage
    {
        public InitializeAppPage() {

            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.GetMainColor()
            };
        }
    }
}
