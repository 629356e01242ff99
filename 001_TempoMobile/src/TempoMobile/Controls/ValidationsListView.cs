/*
 * Specialises the validations list by supplying its row height, cell template and footer. The
 * footer holds an approve area and a deny area whose taps run ApprovalCommand and DenialCommand
 * from the binding context, passing that context as the parameter. The footer's visibility either
 * follows a FooterVisible binding or is switched off, depending on the flag the base passes in.
 */
using Xamarin.Forms;

namespace TempoMobile.Controls
{
    public class ValidationsListView : BaseValidationsListView
    {
        /// <summary>
        /// All arguments go to the base unchanged; by default search is off and validation stacking
        /// is allowed.
        /// </summary>
        public ValidationsListView(string itemsSourcePropertyName, string noResultsPropertyName, string imageNoResults, string isActivePropertyName, string totalPropertyName, bool withSearch = false, bool allowValidationStack = true) : base(itemsSourcePropertyName, noResultsPropertyName, imageNoResults, isActivePropertyName, totalPropertyName, withSearch, allowValidationStack)
        {
        }

        /// <summary>
        /// Every row gets this fixed height instead of being sized to its content.
        /// </summary>
        protected override int RowHeight => 70;

        protected override DataTemplate GetDataTemplate()
        {
            // The template is built from the cell type, so a fresh ValidationsCell is created for
            // each item shown.
            return new DataTemplate(typeof(Views.Anotaciones.ValidationsCell));
        }

        protected override View GetFooter(bool allowFooterVisibility)
        {
            // Two equal star columns split the width in half, approve on the left and deny on the
            // right, in one auto-height row.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.Colors.LightGray,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star)},
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                },
            };

            var aceptar = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Styles.Colors.LightGray,
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(10d),
                Children =
                {
                    new Image
                    {
                        // The theme is read once, when the footer is built: Light or Unspecified
                        // loads "tick", any other theme loads "tick_dark".
                        Source = ImageSource.FromResource($"tick{(Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light || Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Unspecified ? "" : "_dark" )}", null),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 20,
                        WidthRequest = 20
                    },
                    new Label
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Styles.Colors.InColor,
                        Text = TempoMobile.Core.TMSettings.Textos.APROBAR
                    }
                },
            };

            var aceptarTap = new TapGestureRecognizer();
            // The command is looked up by name on the footer's binding context, and the "."
            // binding passes that same context as the parameter.
            aceptarTap.SetBinding(TapGestureRecognizer.CommandProperty, "ApprovalCommand");
            aceptarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            aceptar.GestureRecognizers.Add(aceptarTap);

            var denegar = new StackLayout()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Styles.Colors.LightGray,
                Padding = new Thickness(10d),
                Children =
                {
                    new Image
                    {
                        // Same theme rule as the approve icon: "denied" for Light or Unspecified,
                        // "denied_dark" otherwise.
                        Source = ImageSource.FromResource($"denied{(Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Light || Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Unspecified? "" : "_dark" )}", null),
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        HeightRequest = 20,
                        WidthRequest = 20
                    },
                    new Label
                    {
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalTextAlignment = TextAlignment.Center,
                        TextColor = Styles.Colors.OutColor,
                        Text = TempoMobile.Core.TMSettings.Textos.DENEGAR
                    }
                },
            };

            var denegarTap = new TapGestureRecognizer();
            // Bound the same way as the approve tap, but to DenialCommand.
            denegarTap.SetBinding(TapGestureRecognizer.CommandProperty, "DenialCommand");
            denegarTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            denegar.GestureRecognizers.Add(denegarTap);

            // The arguments are left, right, top, bottom, so approve fills column 0 and deny fills
            // column 1, both in row 0.
            grid.Children.Add(aceptar, 0, 1, 0, 1);
            grid.Children.Add(denegar, 1, 2, 0, 1);

            // When footer visibility is not allowed, the grid is hidden with no binding, so
            // FooterVisible has no effect on it.
            if (allowFooterVisibility)
                grid.SetBinding(VisualElement.IsVisibleProperty, new Binding("FooterVisible"));
            else
                grid.IsVisible = false;

            return grid;
        }
    }
}
