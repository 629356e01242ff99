/*
 * An abstract grid stacks a searchable, pageable list on top of a fallback panel that has its own
 * search bar, an image and a message. Both are bound by property name to the binding context.
 * Subclasses supply the row template, and optional helpers wire server search, paging commands and
 * the switch between list and panel. Text typed into the panel's bar goes to the list's local
 * search, and pressing its search button starts a server search on the list.
 */
using Xamarin.Forms;
using System.Reflection;

using TempoMobile.Core;
using FenveRix.Controls;
using FenveRix.Extensions;

using Xamarin.Essentials;

using FenveRix.Converters;

namespace TempoMobile.Views.Base
{
    public abstract class BaseSearchListView<T> : Grid where T : class
    {
        #region Private Members


        readonly TMSearchListView<T> _searchListView = null;
        SearchBar _searchBar = null;

        readonly View _noResultsView = null;

        readonly string _imageNoResults = null;

        #endregion


        #region Constructor
        /// <summary>
        /// Called from the base constructor, which runs before the subclass constructor, so an
        /// override must not rely on subclass fields set there. UpdateTemplate calls it again
        /// later.
        /// </summary>
        public abstract DataTemplate GetDataTemplate();

        public BaseSearchListView(
            ListViewCachingStrategy strategy,
            string itemsSourcePropertyName,
            string imageNoResults,
            string isActivePropertyName,
            string totalPropertyName,
            params string[] searchPropertyName)
        {
            _imageNoResults = imageNoResults;

            // The search property names passed to this constructor are handed straight to the
            // list.
            _searchListView = new TMSearchListView<T>(strategy, searchPropertyName)
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            _searchListView.SetBinding(TMSearchListView<T>.SearchPlaceHolderProperty, "SearchPlaceHolder");
            _searchListView.SetBinding(PagedListView.IsActiveProperty, isActivePropertyName);
            _searchListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, itemsSourcePropertyName);
            // TwoWay pushes the tapped item to the context's SelectedItem before the handler below
            // clears it.
            _searchListView.SetBinding(ListView.SelectedItemProperty, "SelectedItem", BindingMode.TwoWay);

            _searchListView.SetBinding(TMSearchListView<T>.SearchTextProperty, "SearchText", BindingMode.TwoWay);
            _searchListView.SetBinding(PagedListView.TotalProperty, totalPropertyName);

            _searchListView.ItemTemplate = GetDataTemplate();
            _searchListView.ItemSelected += (sender, e) =>
            {
                // Clearing the selection raises ItemSelected again with null, and this guard stops
                // that second call from doing anything.
                if (e.SelectedItem == null)
                    return;

                ((ListView)sender).SelectedItem = null;
            };

            _searchListView.SeparatorVisibility = SeparatorVisibility.None;
            _searchListView.RowHeight = 80;
            _searchListView.BackgroundColor = ColorExtensions.BackGroundColor();

            // This call also assigns _searchBar, which is why that field is not readonly.
            _noResultsView = GetNoResultView();

            // Both children go into the grid's default cell, with the panel added last so it draws
            // over the list. Both stay visible until SetNoResultsView binds their visibility.
            Children.Add(_searchListView);
            Children.Add(_noResultsView);
        }

        View GetNoResultView()
        {
            // The panel gets its own bar because the list and its built-in search are hidden
            // whenever the panel shows, so the user can still edit the shared SearchText there.
            _searchBar = new SearchBar();

            _searchBar.SetBinding(SearchBar.PlaceholderProperty, "SearchPlaceHolder");
            _searchBar.PlaceholderColor = Color.Gray.Lighter();
            _searchBar.SetBinding(SearchBar.TextProperty, "SearchText");
            _searchBar.FontSize = 14;
            _searchBar.TextChanged += (sender, e) =>
            {
                PerformSearch(e.OldTextValue, e.NewTextValue);
            };

            _searchBar.SearchButtonPressed += (sender, e) =>
            {
                // The old value is always passed as empty here, unlike the TextChanged path, which
                // forwards the real previous text.
                ServerSearch(string.Empty, ((SearchBar)sender).Text);
            };

            _searchBar.TextColor = ColorExtensions.TextColor();

            Image noPersonasImage = new Image
            {
                HeightRequest = 120,
                WidthRequest = 120,
                Aspect = Aspect.AspectFit,
                Source = ImageSource.FromResource(_imageNoResults, (Assembly)null),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            Label noPersonasLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = ColorExtensions.TextColor(),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = TMSettings.Textos.SIN_PERSONAS_FILTRO,
            };

            // The Text set above is only a default that this binding replaces once it resolves
            // against the context.
            noPersonasLabel.SetBinding(Label.TextProperty, "LabelSinPersonas");

            StackLayout noLabelPersonasStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 30,
                Padding = new Thickness(30, 30),
                Children =
                {
                    noPersonasImage,
                    noPersonasLabel
                }
            };

            StackLayout clayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = ColorExtensions.BackGroundColor(),
                Spacing = 0,
                Children =
                {
                    _searchBar,
                    noLabelPersonasStackLayout
                }
            };

            return clayout;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Marks the list as server-searching and binds its click command to the named command on
        /// the context.
        /// </summary>
        protected void SetServerSearch(string serverSearchCommand)
        {
            _searchListView.IsServerSearch = true;
            _searchListView.SetBinding(TMSearchListView<T>.ClickCommandProperty, serverSearchCommand);
        }

        /// <summary>
        /// Binds the list's load-more command and updating flag to the named context properties,
        /// for paging.
        /// </summary>
        protected void SetPagedListView(string loadMoreCommandProperty, string isUpdtaingListProperty)
        {
            _searchListView.SetBinding(PagedListView.LoadMoreCommandProperty, loadMoreCommandProperty);
            _searchListView.SetBinding(PagedListView.IsUpdatingListProperty, isUpdtaingListProperty);
        }

        protected void SetNoResultsView(string noResultsPropertyName)
        {
            // One property drives both views: the panel shows when it is true, and the list shows
            // when its value, inverted by NegateConverter, is true.
            _noResultsView.SetBinding(IsVisibleProperty, noResultsPropertyName);
            _searchListView.SetBinding(IsVisibleProperty, noResultsPropertyName, mode: BindingMode.OneWay, converter: new NegateConverter());
        }

        void PerformSearch(string oldTextValue, string newTextValueText)
        {
            _searchListView.PerformSearch(oldTextValue, newTextValueText);
        }


        void ServerSearch(string oldTextValue, string newTextValueText)
        {
            _searchListView.ServerSearch(oldTextValue, newTextValueText);
        }


        /// <summary>
        /// Rebuilds rows from a fresh template, for subclasses whose template depends on state that
        /// changes after construction.
        /// </summary>
        protected void UpdateTemplate()
        {
            _searchListView.ItemTemplate = GetDataTemplate();
        }

        #endregion
    }
}
