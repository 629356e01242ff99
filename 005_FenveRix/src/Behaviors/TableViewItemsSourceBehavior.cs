/*
 * Behavior that replaces a TableView's whole Root with content built from ItemsSource. Each
 * ItemGroupViewModel becomes a TableSection titled with its Title. Each item inside it becomes a
 * cell created from the template stored in ItemTemplateDictionary under the item's CellType. The
 * behavior copies the table's BindingContext so ItemsSource can be bound, and it reloads on attach
 * and on each new ItemsSource value.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace FenveRix.Behaviors
{
    /// <summary>
    /// Construye las secciones y celdas de un TableView a partir de sus ItemGroupViewModel:
    /// cada elemento usa la plantilla de ItemTemplateDictionary de su tipo de celda y tiene como BindingContext su modelo.
    /// </summary>
    public class TableViewItemsSourceBehavior : Behavior<TableView>
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable<ItemGroupViewModel>), typeof(TableViewItemsSourceBehavior), null,
                propertyChanged: (bindable, oldValue, newValue) => ((TableViewItemsSourceBehavior)bindable).CargarTabla());

        public IEnumerable<ItemGroupViewModel> ItemsSource
        {
            get => (IEnumerable<ItemGroupViewModel>)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Must contain a template for every CellType that appears, and each template must create a
        /// Cell; a missing key makes the indexer in CargarTabla throw.
        /// </summary>
        public Dictionary<Type, DataTemplate> ItemTemplateDictionary { get; set; }

        TableView _tableView;

        protected override void OnAttachedTo(TableView bindable)
        {
            base.OnAttachedTo(bindable);
            _tableView = bindable;
            // Behaviors do not inherit the element's BindingContext, so it is copied here and kept
            // in step by the handler below.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnTableBindingContextChanged;
            // Builds the table now, because an ItemsSource assigned before attaching found no
            // table and returned early.
            CargarTabla();
        }

        protected override void OnDetachingFrom(TableView bindable)
        {
            bindable.BindingContextChanged -= OnTableBindingContextChanged;
            _tableView = null;
            base.OnDetachingFrom(bindable);
        }

        void OnTableBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _tableView.BindingContext;
        }

        void CargarTabla()
        {
            if (_tableView == null)
                return;

            // A new root is built on every load, so earlier sections are discarded rather than
            // merged.
            var root = new TableRoot();
            // When ItemsSource is null, the table ends up with an empty root.
            if (ItemsSource != null)
            {
                foreach (var group in ItemsSource)
                {
                    var section = new TableSection(group.Title);
                    foreach (var item in group)
                    {
                        var cell = (Cell)ItemTemplateDictionary[item.CellType].CreateContent();
                        // The cell binds to the wrapped cell model, not to the IItemViewModel
                        // itself.
                        cell.BindingContext = item.Item;
                        section.Add(cell);
                    }
                    root.Add(section);
                }
            }
            // The root is assigned only once, after it is fully built.
            _tableView.Root = root;
        }
    }
}
