/*
 * Shows the view model's StateMessage as large, centered text on the link background color. The
 * text sits in a full-page stack below an empty label with the same styling.
 */
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class LinkPage : BaseContentPage
    {
        static CustomWebView customwebview;

        public LinkPage()
        {
            // Its initial empty text is replaced by the StateMessage binding.
            var linkcompleto = new Label
            {
                Text = "",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                TextColor = ColorExtensions.TextColor(),
                BackgroundColor = Colors.GetLinkBackgroundColor(),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center
            };

            linkcompleto.SetBinding(Label.TextProperty, "StateMessage");
            // Both labels use FillAndExpand vertically, so they share the page's height. The bound
            // text therefore appears in the lower part of the page rather than at the top.
            var mylabel = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.GetLinkBackgroundColor(),
                Children =
                {
                    new Label
                    {
                        // This label has no binding and always stays empty, so it only takes up
                        // space above the message.
                        Text = "",
                        FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                        TextColor = ColorExtensions.TextColor(),                        
                        BackgroundColor = Colors.GetLinkBackgroundColor(),
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center
                    },
                    linkcompleto,
                }
            };

            Content = mylabel;
            // Zero padding lets the colored stack reach every edge of the page.
            Padding = new Thickness(0, 0, 0, 0);         
        }
    }
}
