/*
 * Builds the punch-history screen in code. It has a toolbar with add and filter buttons, a
 * date-filter row, a paged and grouped list of punches, and an empty-state panel. Each control
 * gets its data by binding to property names on the page's binding context. Most names come from
 * MarcajesHistorialViewModel through nameof, but "SinMarcajes", "DateFilter", "ShowFilter" and
 * "Fecha" are plain strings that the compiler does not check. A picked date goes out through a
 * two-way binding, and the filter command runs when the picker closes.
 */
using Acr.UserDialogs;
using FenveRix.Converters;
using FenveRix.Controls;
using FenveRix.Extensions;
using FenveRix.Views;
using System;
using TempoMobile.Views.Cells;
using Xamarin.Forms;

namespace TempoMobile.Views.Marcajes
{
    public class MarcajesHistorialPage : BaseContentPage
    {
        private PagedListView _listview;
        /// <summary>
        /// Kept as a field so that the date picker's Unfocused handler in SetupFilterView can reach
        /// the command bound to this toolbar item.
        /// </summary>
        private ToolbarItem _tbFilter;

        public MarcajesHistorialPage()
        {
            // The hideable subclass is used because a plain ToolbarItem has no IsVisible property.
            // Binding it to VisibleMarcajeManual lets the view model hide manual entry.
            var tbMarcajeManual = new HideableToolbarItem()
            {
                Icon = "ic_toolbar_add.png",
                Parent = this,
                Priority = 0
            };
            tbMarcajeManual.SetBinding(MenuItem.CommandProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.NavigateToMarcajeManualCommand));
            ToolbarItems.Add(tbMarcajeManual);
            tbMarcajeManual.SetBinding(HideableToolbarItem.IsVisibleProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.VisibleMarcajeManual));

            // This is assigned before SetupFilterView builds the picker, so the field is set when
            // the handler is attached. The handler still checks it for null when the event fires.
            _tbFilter = new ToolbarItem()
            {
                Icon = "ic_toolbar_filter.png",
                Priority = 1
            };
            _tbFilter.SetBinding(ToolbarItem.CommandProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.ShowDateFilterCommand));
            ToolbarItems.Add(_tbFilter);

            var emptyFeed = SinMarcajesLayout();
            emptyFeed.SetBinding(IsVisibleProperty, "SinMarcajes");
            View filterView = SetupFilterView();
            var list = SetupList();
            // The list and the empty panel bind to the same SinMarcajes flag, but the list goes
            // through NegateConverter. For example, SinMarcajes true shows the panel and hides the
            // list. Only one of them is visible at a time in the shared gray area.
            list.SetBinding(IsVisibleProperty, "SinMarcajes", BindingMode.OneWay, new NegateConverter());
            Content = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 0,
                Children =
                {
                    filterView,
                    new StackLayout
                    {
                       BackgroundColor = ColorExtensions.BackGroundColorGray(),
                       HorizontalOptions = LayoutOptions.FillAndExpand,
                       VerticalOptions = LayoutOptions.FillAndExpand,
                       Children = {list, emptyFeed}
                    },
                }
            };
        }

        private View SetupFilterView()
        {
            var dp = new DatePicker
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "d",
                TextColor = ColorExtensions.TextColor()
            };
            // The binding is two-way, so a date picked by the user, or the reset done by the undo
            // icon, is written back to DateFilter.
            dp.SetBinding(DatePicker.DateProperty, "DateFilter", BindingMode.TwoWay);
            // Closing the picker runs the same command as the filter toolbar button, so the new
            // DateFilter is applied. CanExecute is checked first so that a disabled command is not
            // run.
            dp.Unfocused += (sender, e) =>
            {
                if (_tbFilter != null && _tbFilter.Command != null && _tbFilter.Command.CanExecute(null))
                    _tbFilter.Command.Execute(null);
            };

            var image = new Image()
            {
                HeightRequest = 20,
                WidthRequest = 20,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Source = ImageSource.FromResource("undo" + (Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified ? "" : "_white"))
            };

            var tapIm = new TapGestureRecognizer();
            image.GestureRecognizers.Add(tapIm);
            tapIm.Tapped += (sender, e) =>
            {
                dp.Date = DateTime.Today.Date;
            };

            // The single row is auto-height. The star column gives the picker all the width left
            // after the 20-unit icon and the 20-unit column spacing.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ColumnSpacing = 20,
                Padding = new Thickness(10,2),
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height    = GridLength.Auto,
                    },
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star),
                    },
                    new ColumnDefinition
                    {
                        Width = GridLength.Auto,
                    },
                }
            };

            grid.Children.Add(dp, 0, 0);
            grid.Children.Add(image, 1, 0);
            grid.SetBinding(IsVisibleProperty, "ShowFilter");

            return grid;
        }

        private ListView SetupList()
        {
            // Items are grouped, and each group header shows its Fecha value. HasUnevenRows lets
            // cells size themselves even though a RowHeight of 80 is also set.
            _listview = new PagedListView(ListViewCachingStrategy.RecycleElement)
            {
                SeparatorVisibility = SeparatorVisibility.None,
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(typeof(GroupedEntriesViewCellMarcajes)),
                GroupDisplayBinding = new Binding("Fecha"),
                IsGroupingEnabled = true,
                IsActive = true,
                RowHeight = 80,
                UseTotal = false
            };
            // Clears each selection at once, so tapping a row leaves no highlight. Setting
            // SelectedItem to null raises ItemSelected again with a null item, and the early
            // return ends that second call.
            _listview.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;

                ((ListView)sender).SelectedItem = null;
            };

            // UWP gets no header template, so its group headers fall back to the Fecha text from
            // GroupDisplayBinding.
            if (Device.RuntimePlatform != "UWP")
                _listview.GroupHeaderTemplate = new DataTemplate(typeof(GroupedEntryHeaderCell));

            _listview.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.ListGroupedMarcajes));
            _listview.SetBinding(PagedListView.LoadMoreCommandProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.LoadMarcajesCommand));
            _listview.SetBinding(PagedListView.IsUpdatingListProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.UpdatingList));

            return _listview;
        }

        private StackLayout SinMarcajesLayout()
        {
            // The empty-state panel shows entry and exit icons side by side above a centred label
            // whose text comes from SinMarcajesText.
            var imFicharEntrada = new Image
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Source = ImageSource.FromResource("entrarfichar"),
            };

            var imFicharSalida = new Image()
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Source = ImageSource.FromResource("salirfichar"),
            };

            var info = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Styles.Colors.GrayTextColor,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            info.SetBinding(Label.TextProperty, nameof(ViewModels.Marcajes.MarcajesHistorialViewModel.SinMarcajesText));

            var containerEntradaSalida = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 20,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        VerticalOptions = LayoutOptions.EndAndExpand,
                        HorizontalOptions = LayoutOptions.Center,
                        Spacing = 20,
                        Children =
                        {
                            imFicharEntrada,
                            imFicharSalida
                        }
                    },
                    info
                }
            };

            return containerEntradaSalida;
        }
    }
}
