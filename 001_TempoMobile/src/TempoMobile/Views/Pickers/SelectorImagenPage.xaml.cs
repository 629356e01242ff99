/*
 * Builds an image picker as a single-cell grid that stacks a fixed camera placeholder, the bound
 * MarcajeImage and an edit icon in the same cell. The placeholder has no visibility binding, so it
 * is always present and is covered only when ImageIsVisible shows the image above it. Tapping
 * anywhere on the edit layout raises AttachPhotoCommand on the BindingContext.
 */
using FenveRix.Extensions;
using FenveRix.Views;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class SelectorImagenPage : BaseContentPage
    {
        public SelectorImagenPage()
        {
            var imageLayout = GetImageSelectorLayout();

            var stackLayout = new StackLayout { Spacing = 0 };

            stackLayout.Children.Add(imageLayout);

            Content = stackLayout;
        }

        private View GetImageSelectorLayout()
        {
            var imageCamera = new Image
            {
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromResource("camera"),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 175,
                BackgroundColor = Color.Transparent,
            };

            var imageDocumento = new Image
            {
                MinimumHeightRequest = 175,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,                
            };

            // Both the image source and its visibility come from the view model, so clearing
            // ImageIsVisible reveals the camera placeholder underneath.
            imageDocumento.SetBinding(Image.SourceProperty, "MarcajeImage");
            imageDocumento.SetBinding(IsVisibleProperty, "ImageIsVisible");

            var horizontalLayout = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Image
                    {
                        // The edit icon resource is chosen once, at construction. A Light or
                        // Unspecified theme gives "edit" and any other theme gives "edit_white".
                        BackgroundColor = Color.Transparent,
                        HeightRequest = 20.ToPlatformUnits(),
                        WidthRequest = 20.ToPlatformUnits(),
                        Source = ImageSource.FromResource("edit" + (Application.Current.RequestedTheme == OSAppTheme.Light
                        || Application.Current.RequestedTheme == OSAppTheme.Unspecified
                        ? "" : "_white")),
                        Aspect = Aspect.AspectFit,
                        VerticalOptions = LayoutOptions.StartAndExpand,
                        HorizontalOptions = LayoutOptions.EndAndExpand
                    }
                }
            };

            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "AttachPhotoCommand");
            // The recognizer sits on the padded layout, which fills the grid cell, so the tap area
            // covers the whole picker rather than only the 20-unit icon.
            horizontalLayout.GestureRecognizers.Add(tapGestureRecognizer);

            var imageLayout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.Transparent,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }                    
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) }                    
                }
            };

            // The order of adding sets the drawing order: the placeholder first, the image over
            // it, and the edit layout on top. As a result the image never hides the tappable edit
            // layer.
            imageLayout.Children.Add(imageCamera, 0, 1, 0, 1);
            imageLayout.Children.Add(imageDocumento, 0, 1, 0, 1);
            imageLayout.Children.Add(horizontalLayout, 0, 1, 0, 1);

            return imageLayout;
        }
    }
}
