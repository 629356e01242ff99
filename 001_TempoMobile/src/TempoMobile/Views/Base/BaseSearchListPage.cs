/*
 * Builds a page whose entire content is a search list view, binding its placeholder, items,
 * selection and an optional reset toolbar button to view-model members by name. Subclasses supply
 * only the row template through GetDataTemplate.
 */
using FenveRix.Controls;
using FenveRix.Views;
using Xamarin.Forms;

namespace TempoMobile.Views.Base
{
    public abstract class BaseSearchListPage<T> : BaseContentPage where T : class
    {
        private TMSearchListView<T> _searchListView;

        public BaseSearchListPage(ListViewCachingStrategy strategy, string searchPropertyName, bool showToolbarDelete = true)
        {
            if(showToolbarDelete)
            {
                var resetToolbarItem = new ToolbarItem
                {
                    Icon = "ic_toolbar_delete.png",
                    Text = Device.RuntimePlatform == Device.UWP ? string.Empty : null
                };
                // The binding resolves against the page's BindingContext; nameof only supplies the
                // member name, so the view model must expose a ResetCommand.
                resetToolbarItem.SetBinding(ToolbarItem.CommandProperty, nameof(ViewModels.Base.BaseSearchListVM<object>.ResetCommand));
                ToolbarItems.Add(resetToolbarItem);
            }

            _searchListView = new TMSearchListView<T>(strategy, searchPropertyName);
            _searchListView.SetBinding(TMSearchListView<T>.SearchPlaceHolderProperty, nameof(ViewModels.Base.BaseSearchListVM<object>.SearchPlaceHolder));
            _searchListView.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(ViewModels.Base.BaseSearchListVM<object>.Items));
            // TwoWay means a tap writes SelectedItem back to the view model, and a view-model
            // change moves the list's selection.
            _searchListView.SetBinding(ListView.SelectedItemProperty, nameof(ViewModels.Base.BaseSearchListVM<object>.SelectedItem), BindingMode.TwoWay);
            // This virtual call runs inside the base constructor, so a subclass override executes
            // before the subclass's own constructor body and cannot rely on fields that body sets.
            _searchListView.ItemTemplate = GetDataTemplate();

            _searchListView.ItemSelected += (sender, e) =>
            {
                // Clearing the selection also raises ItemSelected with a null item, which this
                // check skips.
                if (_searchListView.SelectedItem != null)
                {
                    _searchListView.ScrollTo(_searchListView.SelectedItem, ScrollToPosition.MakeVisible, true);
                }
            };
            _searchListView.BackgroundColor = Color.Transparent;
            Content = _searchListView;
        }

        public abstract DataTemplate GetDataTemplate();
    }
}
