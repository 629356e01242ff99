/*
 * ListView that asks for more data when its last item appears. On each ItemAppearing it flattens
 * ItemsSource, expanding the group contents when grouping is enabled, and if the appearing item is
 * the last one it runs LoadMoreCommand. IsActive and IsUpdatingList can block the request, and
 * with UseTotal requests stop once the loaded count reaches Total.
 */
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// ListView que pide la página siguiente (LoadMoreCommand) cuando aparece su último elemento.
    /// </summary>
    public class PagedListView : ListView
    {
        public static readonly BindableProperty IsActiveProperty =
            BindableProperty.Create(nameof(IsActive), typeof(bool), typeof(PagedListView), false);

        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(PagedListView));

        public static readonly BindableProperty IsUpdatingListProperty =
            BindableProperty.Create(nameof(IsUpdatingList), typeof(bool), typeof(PagedListView), false);

        public static readonly BindableProperty TotalProperty =
            BindableProperty.Create(nameof(Total), typeof(int), typeof(PagedListView), 0);

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        public bool IsUpdatingList
        {
            get => (bool)GetValue(IsUpdatingListProperty);
            set => SetValue(IsUpdatingListProperty, value);
        }

        public int Total
        {
            get => (int)GetValue(TotalProperty);
            set => SetValue(TotalProperty, value);
        }

        /// <summary>
        /// Si es true, sólo se piden más elementos mientras haya menos de Total.
        /// </summary>
        public bool UseTotal { get; set; } = true;

        /// <summary>
        /// Uses RetainElement caching by default.
        /// </summary>
        public PagedListView() : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public PagedListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
            ItemAppearing += OnItemAppearing;
        }

        void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // No request is made while the view is inactive, while a load is flagged as running,
            // or when there is no command or source.
            if (!IsActive || IsUpdatingList || LoadMoreCommand == null || ItemsSource == null)
                return;

            var items = ItemsSource.Cast<object>().ToList();
            if (IsGroupingEnabled)
                items = items.OfType<IEnumerable>().SelectMany(group => group.Cast<object>()).ToList();

            // The last item is compared by reference. For example, with Total 50, the appearance
            // of item 20 of 20 loaded triggers a request, while with 50 loaded nothing happens.
            if (items.Count == 0 || e.Item != items.Last() || (UseTotal && items.Count >= Total))
                return;

            // IsUpdatingList is not set here; whoever handles LoadMoreCommand must raise and clear
            // it to avoid duplicate requests.
            if (LoadMoreCommand.CanExecute(null))
                LoadMoreCommand.Execute(null);
        }
    }
}
