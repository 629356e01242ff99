/*
 * Behavior that fills a StackLayout with one view per item of ItemsSource, each built from
 * ItemTemplate with the item as its BindingContext. It rebuilds the layout when it is attached and
 * whenever ItemsSource is assigned. It copies the layout's BindingContext onto itself so that
 * ItemsSource can be bound against the page's view model.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace FenveRix.Behaviors
{
    /// <summary>
    /// Rellena un StackLayout con una vista por elemento de ItemsSource, creada con ItemTemplate.
    /// </summary>
    public class StackLayoutItemsSourceBehavior : Behavior<StackLayout>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(StackLayoutItemsSourceBehavior), null,
                propertyChanged: (bindable, oldValue, newValue) => ((StackLayoutItemsSourceBehavior)bindable).CargarElementos());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }

        StackLayout _stackLayout;

        protected override void OnAttachedTo(StackLayout bindable)
        {
            base.OnAttachedTo(bindable);
            _stackLayout = bindable;
            // Behaviors do not inherit their element's BindingContext, so copying it here lets the
            // ItemsSource binding resolve.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnStackBindingContextChanged;
            // Fills the layout now, because an ItemsSource set before attaching found no layout
            // and returned early.
            CargarElementos();
        }

        protected override void OnDetachingFrom(StackLayout bindable)
        {
            bindable.BindingContextChanged -= OnStackBindingContextChanged;
            // With the layout cleared, any later ItemsSource change does nothing.
            _stackLayout = null;
            base.OnDetachingFrom(bindable);
        }

        void OnStackBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _stackLayout.BindingContext;
        }

        void CargarElementos()
        {
            if (_stackLayout == null)
                return;

            // Existing children are removed even when the new source is null, which leaves the
            // layout empty.
            _stackLayout.Children.Clear();
            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                // ItemTemplate must be set whenever ItemsSource has items.
                var content = ItemTemplate.CreateContent();
                // A template may produce a ViewCell, in which case its inner View is used; any
                // other content must be a View or the cast throws.
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                _stackLayout.Children.Add(view);
            }
        }
    }
}
