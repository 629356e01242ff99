/*
 * Builds the validation detail screen on top of the marcaje editing page's layout. It adds a
 * header with the requester's round photo and full name, then a red error line, then the inherited
 * content, which is shown only when IsMarcaje is true, and finally an approve/deny button bar at
 * the bottom. Every element is wired to the binding context by string property names, so the view
 * model given to the page must expose all of them.
 */
using FenveRix.Extensions;
using ImageCircle.Forms.Plugin.Abstractions;
using TempoMobile.Core;
using TempoMobile.Styles;
using TempoMobile.Views.Marcajes;
using Xamarin.Forms;

namespace TempoMobile.Views.Anotaciones
{
    // Detalle de una validación: el solicitante, el marcaje (si lo es), las opciones y aprobar / denegar.
    public class ValidationDetailPage : MarcajesEdicionPage
    {
        /// <summary>
        /// Overrides the name declared by MarcajesEdicionPage; like the Bind paths below, this
        /// string is not checked at compile time.
        /// </summary>
        protected override string DetalleMarcajePropertyName => "DetalleMarcaje";

        protected override StackLayout ConfigureView()
        {
            var layout = base.ConfigureView();
            // This must run before the two inserts below: here Children[0] is still the base
            // layout's first element, and after them it sits at index 2.
            layout.Children[0].Bind(IsVisibleProperty, "IsMarcaje");

            // Uses the platform's Small named size for a Label, so the text size varies by device.
            var errorLabel = new Label { TextColor = Color.Red, FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), HorizontalTextAlignment = TextAlignment.Center, Margin = 20 }.Bind(Label.TextProperty, "ErrorMessage").Bind(IsVisibleProperty, "ErrorMessageVisible");

            // Resulting order is header, error line, the base children, then the validation bar.
            layout.Children.Insert(0, GetSolicitanteLayout());
            layout.Children.Insert(1, errorLabel);
            // Appended after every base child, so the buttons always end up last.
            layout.Children.Add(GetValidationLayout());

            return layout;
        }

        /// <summary>
        /// The empty body means this page adds no toolbar items.
        /// </summary>
        protected override void SetToolbarItems()
        {
        }

        private View GetSolicitanteLayout()
        {
            // A fixed 60x60 circle with AspectFill, so a non-square photo is cropped rather than
            // stretched.
            var image = new CircleImage { BorderThickness = 2, HeightRequest = 60, WidthRequest = 60, Aspect = Aspect.AspectFill }.Bind(Image.SourceProperty, "Image").Bind(CircleImage.BorderColorProperty, "ImageBorderColor");

            var nameLabel = new Label { FontSize = 20, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand }.Bind(Label.TextProperty, "CompleteName");

            // The name label expands to take whatever width the photo leaves in the row.
            return new StackLayout { Orientation = StackOrientation.Horizontal, Padding = 10, Children = { image, nameLabel } };
        }

        private View GetValidationLayout()
        {
            // Both buttons use FillAndExpand, so they split the bar's width equally.
            var approveButton = new Button { Text = TMSettings.Textos.APROBAR, TextColor = Colors.InColor, HorizontalOptions = LayoutOptions.FillAndExpand }.Bind(Button.CommandProperty, "ApprovalCommand");

            var denyButton = new Button { Text = TMSettings.Textos.DENEGAR, TextColor = Colors.OutColor, HorizontalOptions = LayoutOptions.FillAndExpand }.Bind(Button.CommandProperty, "DenialCommand");

            // While ShowValidationOptions is false the whole bar is hidden, and neither command
            // can be reached from this page.
            return new StackLayout { Orientation = StackOrientation.Horizontal, BackgroundColor = Colors.iOSGrayColor, Children = { approveButton, denyButton } }.Bind(IsVisibleProperty, "ShowValidationOptions");
        }
    }
}
