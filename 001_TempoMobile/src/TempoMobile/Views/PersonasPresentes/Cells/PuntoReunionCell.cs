/*
 * Defines a list row for a meeting point. A fixed 50-unit left column overlays status icons and a
 * count, and a star-sized right column shows the bound Nombre. A 1-unit line below each row,
 * darker than the main colour, separates it from the next row. Visibility of each overlaid element
 * is driven by boolean properties on the row's binding context.
 */
using FenveRix.Extensions;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
    public class PuntoReunionCell : ViewCell
    {
        public PuntoReunionCell()
        {
            var grid = GetGrid()
                       .AddChildren(GetPendientesView(), 0, 1)
                       .AddChildren(GetNameView(), 1, 7);

            // The thin StackLayout under the grid acts as the row divider. Its colour is computed
            // once from the main colour when the cell is created.
            View = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    grid,
                    new StackLayout
                    {
                        BackgroundColor = Colors.GetMainColor().Darker(),
                        HeightRequest = 1
                    }
                }
            };
        }

        /// <summary>
        /// The first column is a fixed 50 units wide, holding the status indicators, and the second
        /// takes the remaining width. The single star row fills the cell's height.
        /// </summary>
        private Grid GetGrid() => new Grid
        {
            VerticalOptions = LayoutOptions.FillAndExpand,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            RowSpacing = 0,
            ColumnSpacing = 10,
            RowDefinitions =
            {
                new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
            },
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(50) },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
            },
        };

        private View GetNameView() => new StackLayout
        {
            Padding = new Thickness(10, 0),
            Children =
            {
                new Label
                {
                    // TailTruncation keeps long names on one line and cuts them at the end instead
                    // of wrapping.
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = ColorExtensions.TextColor()
                }.Bind(Label.TextProperty, "Nombre")
            }
        };

        private View GetPendientesView()
        {
            // The resource name gets the "_dark" suffix unless the theme is Light or Unspecified,
            // so a Dark theme loads "punto_reunion_dark". The theme is read only when the cell is
            // built, so changing it later does not swap the icon on existing cells.
            var imgPunto = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Source = ImageSource.FromResource(@"punto_reunion" + (Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified ? "" : "_dark")) }.Bind(VisualElement.IsVisibleProperty, "IsVisibleIconPuntoReunion");
            var pendiente = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand, Source = ImageSource.FromResource(@"pendiente") }.Bind(VisualElement.IsVisibleProperty, "ShowIconoPendiente");
            var confirmados = new Image { Aspect = Aspect.AspectFit, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand, Source = ImageSource.FromResource(@"confirmados") }.Bind(VisualElement.IsVisibleProperty, "ShowIconoConfirmados");
            var temp = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation, TextColor = ColorExtensions.WhiteTextColor() }.Bind(Label.TextProperty, "NumeroPendiente").Bind(VisualElement.IsVisibleProperty, "IsVisibleNumeroPendiente");

            // With one Auto row and one Auto column, all four children share the same cell and
            // overlap. Later children draw over earlier ones, so the bound visibility flags decide
            // which indicator is actually seen.
            var pendientesView = new Grid { Padding = 5, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) } }, ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) } }, Children = { imgPunto, pendiente, temp, confirmados }, BackgroundColor = Color.Transparent };

            return pendientesView;
        }
    } 
}
