/*
 * Stacks one view per item of a bound list, made from an ItemTemplate that yields a ViewCell. If
 * the list raises collection-change events, the layout adds and removes views incrementally
 * instead of rebuilding. When ShowElipsisIfExceedsNumber is true, at most
 * MaxNumberOfItemsToDisplay item views are shown, followed by a single shared "..." label.
 * Replacing the list unsubscribes from the old one, clears all views and renders the new one.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace FenveRix.Controls
{
    [Preserve(AllMembers = true)]
    public class ExtendedStackLayout : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IList), typeof(ExtendedStackLayout), default(IList), BindingMode.TwoWay,
                null, (bindableObject, oldValue, newValue) => ((ExtendedStackLayout)bindableObject).ItemsSourceChanged(bindableObject, (IList)oldValue, (IList)newValue));



        /// <summary>
        /// Created lazily and reused. AddItem and UpdateValues rely on this one instance to detect
        /// and remove the label by identity.
        /// </summary>
        private Label ElipsisLabel
        {
            get
            {
                if (_elipsisLabel == null)
                   _elipsisLabel = GetElipsisLabel();
                return _elipsisLabel;
            }
        }

        public IList ItemsSource
        {
            get { return (IList) GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly BindableProperty ItemTemplateProperty =
           BindableProperty.Create("ItemTemplate", typeof(DataTemplate), typeof(ExtendedStackLayout), default(DataTemplate),
                                 BindingMode.OneWay, null, null, null, null, null);


        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Defaults to int.MaxValue. The limit is enforced only while ShowElipsisIfExceedsNumber is
        /// true; otherwise AddItem adds every item.
        /// </summary>
        public static readonly BindableProperty MaxNumberOfItemsToDisplayProperty =
      BindableProperty.Create("MaxNumberOfItemsToDisplay", typeof(int), typeof(ExtendedStackLayout), int.MaxValue,
                              BindingMode.OneWay, null, null, null, null, null);

        private Label _elipsisLabel;

        /// <summary>
        /// Holds the most recently subscribed handler so it can be detached when ItemsSource is
        /// replaced.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChangedHandler;

        
        public bool ShowElipsisIfExceedsNumber
        {
            get;
            set;
        }
        private void ItemsSourceChanged(BindableObject bindable, IList oldValue, IList newValue)
        {
            var oldCollection = oldValue as INotifyCollectionChanged;
            if (oldCollection != null && _collectionChangedHandler != null)
            {
                oldCollection.CollectionChanged -= _collectionChangedHandler;
            }

            Children.Clear();

            if (newValue == null)
            {
                return;
            }
            
            UpdateValues(null, newValue);

            var collection = newValue as INotifyCollectionChanged;
            
            if (collection != null)
            {
                 // The assignment inside += both subscribes the lambda and stores it for later
                 // removal.
                 collection.CollectionChanged += (_collectionChangedHandler = (sender, args) =>
                 {
                     ThreadHelper.RunOnMainThread(() =>
                     {
                         // A Reset clears every view, including the ellipsis label, without
                         // reading the list again.
                         if (args.Action != NotifyCollectionChangedAction.Reset)
                         {
                             // New views are always appended at the end, not at
                             // args.NewStartingIndex. For a Move, the item is added again before
                             // its old view is removed.
                             UpdateValues(args.OldItems, args.NewItems);
                         }
                         else
                         {
                             Children.Clear();
                             return;
                         }
                     });
                 });
            }
        }

        /// <summary>
        /// New items are added before old ones are removed. Any entry that is itself an IList is
        /// flattened one level, so its elements become separate views.
        /// </summary>
        private void UpdateValues(System.Collections.IList oldItems, System.Collections.IList newItems)
        {
            if (newItems != null)
            {
                foreach (var item in newItems)
                {
                    var items = item as IList;
                    if (items != null)
                    {
                        foreach (var i in items)
                        {
                            AddItem(i);
                        }
                    }
                    else
                    {
                        AddItem(item);
                    } 
                }
            }

            if (oldItems != null)
            {
                foreach (var item in oldItems)
                {
                    var items = item as IList;
                    if (items != null)
                    {
                        foreach (var i in items)
                        {
                            RemoveItem(i);
                        }
                    }
                    else
                    {
                        RemoveItem(item);
                    }
                }

                // Children.Count includes the ellipsis label, so the label is dropped only when
                // the item views plus the label fit within the limit.
                if (Children.Count() <= MaxNumberOfItemsToDisplay &&
                    ShowElipsisIfExceedsNumber)
                {
                    Children.Remove(ElipsisLabel);
                }
            }
            InvalidateLayout();
        }

        /// <summary>
        /// With a limit of 3 and five items, counts 0 to 2 add views. At count 3 the label is
        /// appended, and the fifth item is skipped because the label is already last.
        /// </summary>
        private void AddItem(object item)
        {
            if (Children.Count() >= MaxNumberOfItemsToDisplay &&
                ShowElipsisIfExceedsNumber)
            {
                if (Children.LastOrDefault() != ElipsisLabel)
                {
                    Children.Add(ElipsisLabel);
                }
            }
            else
            {
                Children.Add(GetItemView(item));
            }
        }

        private void RemoveItem(object item)
        {
            // Views are matched by reference on BindingContext, and only the first match is
            // removed. Items beyond the limit never got a view, so removing them changes nothing,
            // and freeing a slot does not show a hidden item.
            var view = Children.FirstOrDefault(v => v.BindingContext == item);
            if (view != null)
            {
                Children.Remove(view);
            }



        }
        public int MaxNumberOfItemsToDisplay
        {
            get { return (int)GetValue(MaxNumberOfItemsToDisplayProperty); }
            set { SetValue(MaxNumberOfItemsToDisplayProperty, value); }
        }

        View GetItemView(object item)
        {
            // The template must create a ViewCell. Only its View is added to the layout.
            var cell = ItemTemplate.CreateContent() as ViewCell;
            var view = cell.View;
            view.BindingContext = item;
            return view;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        private Label GetElipsisLabel()
        {
            if (_elipsisLabel == null)
            {
                _elipsisLabel = new Label()
                {
                    Text = "...",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.End,
                    VerticalTextAlignment = TextAlignment.End,
                    VerticalOptions = LayoutOptions.EndAndExpand,
                    Margin = new Thickness(0, 0, 2, 2)
                };
            }
            return _elipsisLabel;
        }
    }
}
