using Xamarin.Forms;

namespace FenveRix.Controls
{
    /// <summary>
    /// ToolbarItem que se quita de los ToolbarItems de su página cuando IsVisible es false y vuelve cuando es true.
    /// </summary>
    public class HideableToolbarItem : ToolbarItem
    {
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(HideableToolbarItem), true, propertyChanged: OnIsVisibleChanged);

        public bool IsVisible
        {
            get => (bool)GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        Page _page;

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (Parent is Page page)
            {
                // The page is remembered so the item can be added back after it has been taken out
                // of ToolbarItems.
                _page = page;
                // The removal is posted to the main thread rather than done here. Both conditions
                // are checked again when it runs, since IsVisible may have changed by then.
                if (!IsVisible)
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (!IsVisible && page.ToolbarItems.Contains(this))
                            page.ToolbarItems.Remove(this);
                    });
            }
        }

        /// <summary>
        /// If no page is known yet, nothing happens and OnParentSet applies the hidden state later.
        /// The Contains checks keep the item from being added twice.
        /// </summary>
        static void OnIsVisibleChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var item = (HideableToolbarItem)bindable;
            var page = item._page ?? item.Parent as Page;
            if (page == null) return;

            item._page = page;
            if ((bool)newValue && !page.ToolbarItems.Contains(item))
                page.ToolbarItems.Add(item);
            else if (!(bool)newValue && page.ToolbarItems.Contains(item))
                page.ToolbarItems.Remove(item);
        }
    }
}
