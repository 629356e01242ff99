/*
 * Lists meeting points with PuntoReunionCell rows and offers a refresh toolbar button plus a
 * secondary, hideable toolbar item bound to DesconfirmarTodosCommand. The list and an empty-state
 * view share a single grid cell, and the view model decides through SinPuntosDeReunion whether the
 * empty-state view is visible. Every command, text and visibility is bound by path, so the page
 * depends on the view model exposing those property names.
 */
using TempoMobile.Controls;
using TempoMobile.Models;
using TempoMobile.Styles;
using TempoMobile.ViewModels.PersonasPresentes;
using TempoMobile.Views.PersonasPresentes.Cells;
using Xamarin.Forms;
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using TempoMobile.Core;

namespace TempoMobile.Views.PersonasPresentes
{
    public class PuntosReunionPage : BaseContentPage
    {
        public PuntosReunionPage()
        {
            #region ToolbarItems
            ToolbarItem refreshToolbar = new ToolbarItem
            {
                Icon = "ic_toolbar_restart.png",
                Priority = 1
            };
            // Text stays null on iOS and Android and becomes an empty string on every other
            // platform; the icon is the same everywhere.
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                case Device.Android:
                    refreshToolbar.Text = null;
                    break;
                default:
                    refreshToolbar.Text = string.Empty;
                    break;
            }
            refreshToolbar.SetBinding(MenuItem.CommandProperty, "RefreshCommand");

            // Secondary order places this item in the overflow menu on platforms that have one;
            // Parent is set to this page, and the item's visibility follows
            // IsVisibleDesconfirmarTodos.
            var desconfirmarTodosToolbarItem = new HideableToolbarItem
            {
                Parent = this,
                Priority = 0,
                Order =  ToolbarItemOrder.Secondary
            };
            desconfirmarTodosToolbarItem.SetBinding(MenuItem.TextProperty, "LabelDesconfirmarTodos");
            desconfirmarTodosToolbarItem.SetBinding(MenuItem.CommandProperty, "DesconfirmarTodosCommand");
            desconfirmarTodosToolbarItem.SetBinding(HideableToolbarItem.IsVisibleProperty, "IsVisibleDesconfirmarTodos");

            this.ToolbarItems.Add(desconfirmarTodosToolbarItem);
            this.ToolbarItems.Add(refreshToolbar);
            #endregion
            ListView puntosPendientesList = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                ItemTemplate = new DataTemplate(typeof(PuntoReunionCell)),
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            puntosPendientesList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "PuntosDeReunion");
            // The two-way binding passes a tapped item to SelectedPuntoDeReunion in the view
            // model.
            puntosPendientesList.SetBinding(ListView.SelectedItemProperty, "SelectedPuntoDeReunion", BindingMode.TwoWay);
            // Clearing the selection raises ItemSelected again with a null item, which the early
            // return ignores. Through the two-way binding, SelectedPuntoDeReunion also goes back
            // to null, so the same row can be tapped again.
            puntosPendientesList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                var selectedItem = sender as ListView;
                selectedItem.SelectedItem = null;
            };

            var noResultView = GetNoResultView();
            noResultView.SetBinding(VisualElement.IsVisibleProperty, "SinPuntosDeReunion");

            // A 1x1 grid overlays the list and the empty-state view; noResultView is added last,
            // so it is drawn above the list when visible.
            Content = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                },
                Children = { puntosPendientesList , noResultView}
            };
        }

        private View GetNoResultView()
        {
            Image image = new Image()
            {
                HeightRequest = 120,
                WidthRequest = 120,
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromResource("personas_presentes"),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            // The constant text is only a starting value; the binding on LabelSinPuntosDeReunion
            // replaces it once the view model provides one.
            Label labelSinPuntos = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColor(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = TMSettings.Textos.SIN_PERSONAS_PUNTO_REUNION
            };
            labelSinPuntos.SetBinding(Label.TextProperty, "LabelSinPuntosDeReunion");

            // Spacing and padding of 30 keep the 120x120 embedded personas_presentes image apart
            // from its label and away from the edges.
            StackLayout mainLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 30,
                Padding = new Thickness(30, 30),
                Children =
                {
                    image,
                    labelSinPuntos
                }
            };

            StackLayout layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Children =
                {
                    mainLayout
                }
            };

            return layout;
        }
    }
}
