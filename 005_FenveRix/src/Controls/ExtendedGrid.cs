/*
 * Lays out the items of a bound list as a grid of views made from ItemTemplate, filling rows left
 * to right with at most MaxNumberItemsPerRow items per row, and turns taps into a selection.
 * Replacing ItemsSource rebuilds every child. A tap runs the private command with the tapped item,
 * and that command sets SelectedItem. The SelectedItem change handler then marks the matching
 * ISelectable item as selected and raises SelectedItemChanged. It also runs
 * SelectedGridItemCommand with the item's position and finally resets SelectedItem to null.
 */
using FenveRix.Interfaces;
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenveRix.Controls
{
    [Preserve(AllMembers = true)]
    public class ExtendedGrid : Grid
    {
        /// <summary>
        /// Only assigning a different list triggers a rebuild through SetItems. Adding or removing
        /// entries in the same list changes nothing on screen, because no collection-change event
        /// is subscribed.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(ExtendedGrid),
                default(IList), BindingMode.TwoWay, propertyChanged: ItemsSourceChanged);

        public event EventHandler SelectedItemChanged;

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// After each non-null selection is handled, SetSelectedItems sets this back to null. It
        /// therefore holds an item only while that handling runs.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ExtendedGrid), default(object),
                BindingMode.TwoWay, propertyChanged: OnSelectedItemChanged);

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ExtendedGrid), default(DataTemplate),
                BindingMode.OneWay);

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate) GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as ExtendedGrid).SetItems();
        }

        /// <summary>
        /// Used both as the absolute height of the single row definition and as each item view's
        /// HeightRequest.
        /// </summary>
        public static readonly BindableProperty ItemsHeightProperty =
            BindableProperty.Create(nameof(ItemsHeight), typeof(double), typeof(ExtendedGrid), 100.0,
                BindingMode.OneWay);

        public double ItemsHeight
        {
            get => (double) GetValue(ItemsHeightProperty);
            set => SetValue(ItemsHeightProperty, value);
        }

        public static readonly BindableProperty AspectRatioProperty =
            BindableProperty.Create(nameof(AspectRatio), typeof(double), typeof(ExtendedGrid), 1.0, BindingMode.OneWay);

        public double AspectRatio
        {
            get => (double) GetValue(AspectRatioProperty);
            set => SetValue(AspectRatioProperty, value);
        }

        /// <summary>
        /// Must be at least 1, because SetItems divides the item count by it.
        /// </summary>
        public static readonly BindableProperty MaxNumberItemsPerRowProperty =
            BindableProperty.Create(nameof(MaxNumberItemsPerRow), typeof(int), typeof(ExtendedGrid), 2, BindingMode.OneWay);

        public int MaxNumberItemsPerRow
        {
            get => (int)GetValue(MaxNumberItemsPerRowProperty);
            set => SetValue(MaxNumberItemsPerRowProperty, value);
        }

        public static readonly BindableProperty SelectedGridItemCommandProperty =
            BindableProperty.Create(nameof(SelectedGridItemCommand), typeof(ICommand), typeof(ExtendedGrid), default(ICommand),
                BindingMode.OneWay);

        public ICommand SelectedGridItemCommand
        {
            get => (ICommand)GetValue(SelectedGridItemCommandProperty);
            set => SetValue(SelectedGridItemCommandProperty, value);
        }


        #region private methods
        /// <summary>
        /// One instance is shared by every tap recognizer. It only assigns SelectedItem, so all
        /// selection logic runs in OnSelectedItemChanged.
        /// </summary>
        private readonly ICommand _selectedCommand;

        public ExtendedGrid()
        {
            _selectedCommand = new Command<object>(item =>
            {
                SelectedItem = item;
            });
        }

        /// <summary>
        /// Requires ItemTemplate to be set whenever ItemsSource is non-null. Clearing the children
        /// first means a null source leaves an empty grid.
        /// </summary>
        void SetItems()
        {
            Children.Clear();
            if (ItemsSource == null)
                return;

            setGridSpacings();
            int totalItems = ItemsSource.Count;
            // With 5 items and 2 per row, numRowsItems is 2 and numItemsLastRow is 1. Full rows 0
            // and 1 take items 0 to 3, and item 4 goes to column 0 of row 2.
            int numRowsItems = totalItems / MaxNumberItemsPerRow;
            int numItemsLastRow = totalItems % MaxNumberItemsPerRow;
            // rows always counts one extra row, even when there is no partial row. The loop below
            // stops at rows - 1, so it places only the full rows.
            int rows = numRowsItems + 1;

            for (int i = 0; i < rows - 1; i++)
            {
                for (int j = 0; j < MaxNumberItemsPerRow; j++)
                {
                    // Row-major index: row i begins at i * MaxNumberItemsPerRow.
                    int currentItemPosition = i * MaxNumberItemsPerRow + j;
                    var item = ItemsSource[currentItemPosition];
                    Children.Add(GetItemView(item), j, i);
                }
            }

            // The partial row sits at row index rows - 1, which equals numRowsItems. It directly
            // follows the full rows.
            if (numItemsLastRow != 0)
            {
                for (int i = 0; i < numItemsLastRow; i++)
                {
                    int currentItemPosition = numRowsItems * MaxNumberItemsPerRow + i;
                    var item = ItemsSource[currentItemPosition];
                    Children.Add(GetItemView(item), i, (rows - 1));
                }
            }
        }

        /// <summary>
        /// On every rebuild, this replaces any existing definitions with one absolute row of
        /// ItemsHeight and one star column. It also fixes the spacing at 2 between columns and 5
        /// between rows.
        /// </summary>
        private void setGridSpacings()
        {
            ColumnSpacing = 2;
            RowSpacing = 5;

            RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = new GridLength(ItemsHeight, GridUnitType.Absolute) }
                };
            ColumnDefinitions = new ColumnDefinitionCollection()
                {
                    new ColumnDefinition { Width = new GridLength(1 , GridUnitType.Star) },
                };

        }

        void OnSelected(object sender, EventArgs e)
        {
            SetSelectedItems(sender);
        }

        View GetItemView(object item)
        {
            // The template must create a View. The command parameter is the data item itself, so a
            // tap hands back the bound object rather than the view.
            var view = ItemTemplate.CreateContent() as View;
            view.HeightRequest = ItemsHeight;
            view.BindingContext = item;
            var tapGestureRecognizer = new TapGestureRecognizer()
            {
                Command = _selectedCommand,
                CommandParameter = item
            };
            AddGesture(view, tapGestureRecognizer);
            return view;
        }

        /// <summary>
        /// Adds a gesture recognizer recursively to all children layouts.
        /// </summary>
        /// <param name="view"></param>
        /// <param name="gesture"></param>
        void AddGesture(View view, TapGestureRecognizer gesture)
        {
            view.GestureRecognizers.Add(gesture);
            // The same recognizer instance is attached to every node. Recursion descends only
            // through Layout<View> containers, so children of any other container type do not get
            // it.
            var controlAsLayout = view as Layout<View>;
            if (controlAsLayout == null)
            {
                return;
            }

            foreach (View childView in controlAsLayout.Children)
            {
                AddGesture(childView, gesture);
            }
        }

        static void OnSelectedItemChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var extendedGrid = (ExtendedGrid)bindable;
            // This is a reference comparison. Null values are ignored, so the reset to null at the
            // end of SetSelectedItems does not run the selection logic again.
            if (newValue == oldValue)
            {
                return;
            }

            if (newValue != null)
            {
                extendedGrid.SetSelectedItems(newValue);
            }
        }

        void SetSelectedItems(object selectedItem)
        {
            // The position counts only ISelectable entries. If the list mixes in other types, it
            // can differ from the item's index in ItemsSource. It stays -1 when no entry is the
            // selected object.
            var selectableItems = ItemsSource.OfType<ISelectable>();
            int counter = 0;
            int selectedItemPosition = -1;
            foreach (ISelectable image in selectableItems)
            {
                // The == comparison between an ISelectable and an object is reference equality.
                // Exactly the tapped instance is selected, and all others are deselected.
                image.IsSelected = image == selectedItem;
                if (image == selectedItem)
                {
                    selectedItemPosition = counter;
                }

                counter++;

            }
            SelectedItemChanged?.Invoke(this, EventArgs.Empty);

            if (SelectedGridItemCommand != null && SelectedGridItemCommand.CanExecute(null))
            {
                SelectedGridItemCommand.Execute(selectedItemPosition);
            }
            
            // Clearing the property lets a second tap on the same item register as a change from
            // null and fire again.
            SelectedItem = null;
        }
        #endregion
    }
}
