/*
 * Builds a group header row in code: a bold white label bound to Date, inside a horizontal strip
 * with Colors.TitleColor background and padding of 20 sideways and 5 vertically.
 */
using TempoMobile.Styles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TempoMobile.Views.Cells
{
    public class GroupedEntryHeaderCell: ViewCell
    {
        public GroupedEntryHeaderCell()
        {
            var label = new Label
            {
                FontSize = 16,
                FontAttributes= FontAttributes.Bold, 
                VerticalTextAlignment= TextAlignment.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White
            };
            // The path resolves against each group's BindingContext, so groups without a Date
            // property show empty text.
            label.SetBinding(Label.TextProperty, "Date");
                
            var stackLayout = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Colors.TitleColor,
                Padding = new Thickness(20, 5), 
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    label
                }
            };
            View = stackLayout;
            // Applies only when the hosting ListView has HasUnevenRows enabled.
            Height = 40;
        }
    }
} 
