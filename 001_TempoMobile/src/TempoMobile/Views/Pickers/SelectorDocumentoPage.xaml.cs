/*
 * Builds a document picker as one grid whose overlapping children are shown or hidden by
 * view-model flags: a camera placeholder, a message shown when the preview is invalid, the chosen
 * document image, an edit icon and an undo icon. Tapping the right half raises
 * AttachDocumentCommand, and tapping the undo area in the left half raises UndoPhotoCommand. Every
 * binding path resolves against the page's BindingContext, so the grid follows
 * InvalidDocumentPreview, ImageIsVisible, PuedeModificarDocumento and UndoVisibility with no logic
 * in this class.
 */
using FenveRix.Converters;
using FenveRix.Extensions;
using FenveRix.Views;
using Xamarin.Forms;

namespace TempoMobile.Views
{
    public class SelectorDocumentoPage : BaseContentPage
    {
        public SelectorDocumentoPage()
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
                MinimumHeightRequest = 175
            };

            // The placeholder binds InvalidDocumentPreview through NegateConverter, while the
            // message layout below binds the same property directly, so one flag drives these two
            // alternatives in the same cell.
            imageCamera.SetBinding(IsVisibleProperty, "InvalidDocumentPreview", BindingMode.OneWay, new NegateConverter());

            var imageDocumento = new Image
            {
                MinimumHeightRequest = 175,
                Aspect = Aspect.AspectFill,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                
            };

            imageDocumento.SetBinding(Image.SourceProperty, "DocumentoImage");
            // The document image's visibility has its own flag, separate from
            // InvalidDocumentPreview. Because the image is added after the placeholder and the
            // message, it is drawn over them when shown.
            imageDocumento.SetBinding(IsVisibleProperty, "ImageIsVisible");

            var textView = new Label
            {                
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Gray.Darker(),
                
            };

            textView.SetBinding(Label.TextProperty, "TextoInvalidDocumentPreview");

            var horizontalLayout = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    textView
                }
            };

            horizontalLayout.SetBinding(IsVisibleProperty, "InvalidDocumentPreview");

            var horizontalLayout2 = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Image
                    {
                        // The icon name is chosen once, when the page is built. A Light or
                        // Unspecified theme gives "edit" and any other theme gives "edit_white",
                        // so a theme change after construction does not swap the icon.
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

            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, "AttachDocumentCommand");
            // The tap target is the whole padded right-hand layout, not just the 20-unit icon, and
            // it is hidden together with the icon when PuedeModificarDocumento is false.
            horizontalLayout2.GestureRecognizers.Add(tapGestureRecognizer);
            
            horizontalLayout2.SetBinding(IsVisibleProperty, "PuedeModificarDocumento");

            var imageLayout = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions = {
                    new RowDefinition { Height = new GridLength (1, GridUnitType.Star) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) },
                }
            };

            // Columns 0 to 2 cover both star columns, so the placeholder, the message and the
            // document image each fill the whole row. Grid draws later children above earlier
            // ones, which is what lets the document image cover the placeholder.
            imageLayout.Children.Add(imageCamera, 0, 2, 0, 1);
            imageLayout.Children.Add(horizontalLayout, 0, 2, 0, 1);
            imageLayout.Children.Add(imageDocumento, 0, 2, 0, 1);
            // Left 1 and right 2 place the edit layout in the second column only, over the right
            // half of the image.
            imageLayout.Children.Add(horizontalLayout2, 1, 2, 0, 1);

            var imageUndo = new Image
            {
                HeightRequest = 20.ToPlatformUnits(),
                WidthRequest = 20.ToPlatformUnits(),
                Source = ImageSource.FromResource("undo"),
                Aspect = Aspect.AspectFit,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };

            imageUndo.SetBinding(IsVisibleProperty, "UndoVisibility");

            var horizontalLayout3 = new StackLayout
            {
                HeightRequest = 60.ToPlatformUnits(),
                WidthRequest = 60.ToPlatformUnits(),
                Padding = new Thickness(20),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    imageUndo
                }
            };

            var tapGestureRecognizer2 = new TapGestureRecognizer();

            tapGestureRecognizer2.SetBinding(TapGestureRecognizer.CommandProperty, "UndoPhotoCommand");
            horizontalLayout3.GestureRecognizers.Add(tapGestureRecognizer2);

            // The undo layout is added last, so it sits in column 0 above everything else,
            // mirroring the edit layout in column 1. Its tap raises UndoPhotoCommand.
            imageLayout.Children.Add(horizontalLayout3, 0, 1, 0, 1);
            return imageLayout;
        }
    }
}
