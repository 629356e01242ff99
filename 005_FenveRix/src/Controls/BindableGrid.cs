/*
 * Lays out one view per item of a bound list in a grid, filling rows left to right with at most
 * MaxNumberItemsPerRow views per row. When a new source is set, views are built from ItemTemplate,
 * each with its item as BindingContext, and later changes to an observable source add or remove
 * views to match. Removals leave gaps, so UpdateValues finishes by repacking every child in order.
 * SelectedItem and SelectedIndex each update the other through their change callbacks, looking
 * items up by child order.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Specialized;
using Xamarin.Forms;
using System.Collections.Generic;

namespace FenveRix.Controls
{
    public class BindableGrid : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource",
                typeof(IList),
                typeof(BindableGrid),
                null,
                BindingMode.OneWay,
                null,
                propertyChanged: (bindableObject, oldValue, newValue) =>
                {
                    ((BindableGrid)bindableObject).ItemsSourceChanged(bindableObject, (IList)oldValue, (IList)newValue);
                },
                propertyChanging: (bindableObject, oldValue, newValue) =>
                {
                    ((BindableGrid)bindableObject).ItemsSourceChanging();
                });

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create("SelectedItem",
                typeof(object),
                typeof(BindableGrid),
                null,
                BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((BindableGrid)(bindable)).UpdateSelectedIndex();
                });

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create("SelectedIndex",
                typeof(int),
                typeof(BindableGrid),
                0,
                BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((BindableGrid)bindable).UpdateSelectedItem();
                });

        /// <summary>
        /// Defaults to 2 per row; a change rebuilds the row and column definitions and then repacks
        /// the existing children.
        /// </summary>
        public static readonly BindableProperty MaxNumberItemsPerRowProperty =
            BindableProperty.Create("MaxNumberItemsPerRow",
                typeof(int),
                typeof(BindableGrid),
                2,
                BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    ((BindableGrid)bindable).SetGridSpacings();

                    ((BindableGrid)bindable).UpdateViewPositions();
                });

        /// <summary>
        /// While set, UpdateViewPositions returns at once; UpdateValues clears it before its own
        /// final repack.
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// Kept so the same delegate can be unsubscribed when the source is replaced.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        public BindableGrid()
        {
            SetGridSpacings();
        }

        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public DataTemplate ItemTemplate { get; set; }

        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }

        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        public int MaxNumberItemsPerRow { get => (int)GetValue(MaxNumberItemsPerRowProperty); set => SetValue(MaxNumberItemsPerRowProperty, value); }

        private void ItemsSourceChanging()
        {
        }

        private void ItemsSourceChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            // Detaches from the previous collection so its later changes no longer reach this
            // grid.
            if (oldValue is INotifyCollectionChanged oldCollection && _collectionChangedHandler != null) oldCollection.CollectionChanged -= _collectionChangedHandler;

            // A null source returns here before clearing, so the current children stay as they
            // are.
            if (ItemsSource == null) return;

            Children.Clear();

            UpdateValues(null, newValue);

            if (newValue is INotifyCollectionChanged observableCollection) observableCollection.CollectionChanged += _collectionChangedHandler = (sender, args) =>
            {
                // Reset events carry no item lists, so the grid is rebuilt from the whole current
                // source.
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    Children.Clear();
                    UpdateValues(null, ItemsSource);
                    return;
                }
                // New items are added before old items are removed, so a Replace briefly holds
                // both views.
                UpdateValues(args.OldItems, args.NewItems);
            };
        }

        private void UpdateValues(IList oldItems, IList newItems)
        {
            isUpdating = true;

            // ItemsSource already contains the new items, so this check stops views being added
            // beyond the source count.
            if (newItems != null) foreach (var newItem in newItems) if (Children.Count < ItemsSource.Count)
            {
                var newView = (View)ItemTemplate.CreateContent();
                if (newView != null) newView.BindingContext = newItem;
                // Slots follow the current child count, e.g. with 2 per row the fifth view (count
                // 4) goes to row 2, column 0.
                int rowIdx = Children.Count / MaxNumberItemsPerRow;
                int colIdx = Children.Count % MaxNumberItemsPerRow;
                Children.Add(newView, colIdx, rowIdx);
            };

            if (oldItems != null) foreach (var oldItem in oldItems)
                {
                    // Matches by reference on BindingContext and removes only the first matching
                    // view.
                    var view = Children.FirstOrDefault(v => v.BindingContext == oldItem);

                    if (view != null) Children.Remove(view);
                }

            isUpdating = false;

            // Fills the gaps left by removals, since removed views leave their grid cells empty.
            UpdateViewPositions();
        }


        /// <summary>
        /// Re-adds all children in their current order, row-major. Example with 5 children and 2
        /// per row: rows 2, remainder 1, num_rows 3; the loop fills rows 0 and 1, then child 4 goes
        /// to row 2, column 0. With 4 children the remainder is 0 and no partial row is added.
        /// </summary>
        private void UpdateViewPositions()
        {
            if (!Children.Any() || isUpdating) return;

            // Guardar los hijos actuales en una lista temporal.
            var children = Children.ToList();

            // Limpiar los hijos actuales de la Grid.
            Children.Clear();

            // Calcular el número de filas necesarias
            var num_children = children.Count;
            var rows = num_children / MaxNumberItemsPerRow;
            var remainder = num_children % MaxNumberItemsPerRow;

            var num_rows = rows + 1;
            for (int i = 0; i < num_rows - 1; i++)
            {
                for (int j = 0; j < MaxNumberItemsPerRow; j++)
                {
                    var idx = i * MaxNumberItemsPerRow + j;
                    var child = children.ElementAt(idx);
                    Children.Add(child, j, i);
                }
            }

            if (remainder != 0) for (int j = 0; j < remainder; j++)
                {
                    var idx = rows * MaxNumberItemsPerRow + j;
                    var child = children.ElementAt(idx);
                    Children.Add(child, j, num_rows - 1);
                }
        }

        /// <summary>
        /// Replaces both definition collections: one equal star column per slot, and rows equal to
        /// the item count divided by the row size, rounded up, e.g. 5 items at 2 per row give 3
        /// rows. In the constructor the source is null, so no rows are defined.
        /// </summary>
        private void SetGridSpacings()
        {
            int num_children = ItemsSource != null ? ItemsSource.Count : 0;
            int rows = num_children / MaxNumberItemsPerRow;
            int num_rows = num_children % MaxNumberItemsPerRow == 0 ? rows : rows + 1;

            ColumnDefinitions = new ColumnDefinitionCollection();
            for (int i = 0; i < MaxNumberItemsPerRow; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }
            RowDefinitions = new RowDefinitionCollection();
            for (int i = 0; i < num_rows; i++)
            {
                RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
        }

        private void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);

            if (view is not Layout<View> layout) return;

            foreach (var child in layout.Children) AddGesture(child, gesture);

        }

        private void TapGesture_Tapped(object sender, EventArgs e)
        {
            SelectedItem = ((View)sender)?.BindingContext;
        }

        private void UpdateSelectedIndex()
        {
            // Compares by reference with the grid's own BindingContext and leaves the index
            // unchanged in that case.
            if (SelectedItem == BindingContext) return;

            // Uses the children's order; an item not shown gives -1, which UpdateSelectedItem
            // turns into a null SelectedItem.
            SelectedIndex = (from c in Children select c.BindingContext).ToList().IndexOf(SelectedItem);
        }

        private void UpdateSelectedItem()
        {
            // Indices outside the children range, including -1, clear the selection; the default
            // index 0 selects the first child once one exists.
            SelectedItem = SelectedIndex > -1 && SelectedIndex < Children.Count ? Children[SelectedIndex].BindingContext : null;
        }
    }
}
