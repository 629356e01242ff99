// Stand-in for Xamarin.Forms: ListView (one cell per item from the template, grouping, selection) and TableView (root, sections, cells).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace Xamarin.Forms
{
	public abstract class ItemsView : View
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null);

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}
	}

	public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
	{
		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
			propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
			propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).CreateItems());

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue(ItemTemplateProperty); }
			set { SetValue(ItemTemplateProperty, value); }
		}

		void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			if (oldValue is INotifyCollectionChanged oldNotifier)
				oldNotifier.CollectionChanged -= OnCollectionChanged;
			if (newValue is INotifyCollectionChanged newNotifier)
				newNotifier.CollectionChanged += OnCollectionChanged;
			CreateItems();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => OnCollectionChanged(e);

		internal virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e) => CreateItems();

		internal abstract void CreateItems();
	}

	public class ListView : ItemsView<Cell>
	{
		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.TwoWay,
			propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
		public static readonly BindableProperty IsGroupingEnabledProperty = BindableProperty.Create(nameof(IsGroupingEnabled), typeof(bool), typeof(ListView), false,
			propertyChanged: (b, o, n) => ((ListView)b).CreateItems());
		public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(ListView), null,
			propertyChanged: (b, o, n) => ((ListView)b).CreateItems());
		public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
		public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
		public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
		public static readonly BindableProperty SeparatorColorProperty = BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ListView), Color.Default);
		public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(object), typeof(ListView), null,
			propertyChanged: (b, o, n) =>
			{
				((Element)b).RemoveLogicalChild(o as Element);
				((Element)b).AddLogicalChild(n as Element);
			});

		readonly List<Cell> _cells = new List<Cell>();
		BindingBase _groupDisplayBinding;

		public ListView()
		{
		}

		/// <summary>
		/// The caching strategy argument is ignored here, while Xamarin.Forms keeps it as the
		/// list's caching strategy.
		/// </summary>
		public ListView(ListViewCachingStrategy cachingStrategy)
		{
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public bool IsGroupingEnabled
		{
			get { return (bool)GetValue(IsGroupingEnabledProperty); }
			set { SetValue(IsGroupingEnabledProperty, value); }
		}

		public DataTemplate GroupHeaderTemplate
		{
			get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
			set { SetValue(GroupHeaderTemplateProperty, value); }
		}

		public BindingBase GroupDisplayBinding
		{
			get { return _groupDisplayBinding; }
			set
			{
				_groupDisplayBinding = value;
				CreateItems();
			}
		}

		public int RowHeight
		{
			get { return (int)GetValue(RowHeightProperty); }
			set { SetValue(RowHeightProperty, value); }
		}

		public bool HasUnevenRows
		{
			get { return (bool)GetValue(HasUnevenRowsProperty); }
			set { SetValue(HasUnevenRowsProperty, value); }
		}

		public SeparatorVisibility SeparatorVisibility
		{
			get { return (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); }
			set { SetValue(SeparatorVisibilityProperty, value); }
		}

		public Color SeparatorColor
		{
			get { return (Color)GetValue(SeparatorColorProperty); }
			set { SetValue(SeparatorColorProperty, value); }
		}

		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		// The cells on screen: group headers and items, in order.
		public IReadOnlyList<Cell> TemplatedItems => _cells;

		public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
		public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;

		/// <summary>
		/// Scrolling does nothing in this stub, whereas Xamarin.Forms asks the platform list to
		/// bring the item into view.
		/// </summary>
		public void ScrollTo(object item, ScrollToPosition position, bool animated)
		{
		}

		void OnSelectedItemChanged(object item)
		{
			var index = item == null || ItemsSource == null ? -1 : ItemsSource.Cast<object>().ToList().IndexOf(item);
			ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
		}

		// Items added to a flat list get their cells without rebuilding the others.
		internal override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			if (e.Action != NotifyCollectionChangedAction.Add || IsGroupingEnabled || e.NewStartingIndex < 0 || e.NewStartingIndex > _cells.Count)
			{
				CreateItems();
				return;
			}
			var index = e.NewStartingIndex;
			foreach (var item in e.NewItems)
				AddCell(item, ItemTemplate, index++);
		}

		internal override void CreateItems()
		{
			foreach (var cell in _cells)
			{
				cell.SendDisappearing();
				if (cell.Parent == this)
					cell.Parent = null;
			}
			_cells.Clear();
			if (ItemsSource == null)
				return;
			foreach (var item in ItemsSource)
			{
				if (!IsGroupingEnabled)
				{
					AddCell(item, ItemTemplate);
					continue;
				}
				if (GroupHeaderTemplate != null)
					AddCell(item, GroupHeaderTemplate);
				else if (GroupDisplayBinding != null)
				{
					var header = new TextCell();
					header.SetBinding(TextCell.TextProperty, GroupDisplayBinding);
					AddCell(item, header);
				}
				foreach (var child in (IEnumerable)item)
					AddCell(child, ItemTemplate);
			}
		}

		void AddCell(object item, DataTemplate template, int index = -1)
		{
			if (template is DataTemplateSelector selector)
				template = selector.SelectTemplate(item, this);
			AddCell(item, template == null ? new TextCell { Text = item?.ToString() } : (Cell)template.CreateContent(), index);
		}

		/// <summary>
		/// Every cell created here raises ItemAppearing, whether or not its row would be scrolled
		/// into view; in Xamarin.Forms the platform list raises it only for rows it actually shows.
		/// </summary>
		void AddCell(object item, Cell cell, int index = -1)
		{
			cell.BindingContext = item;
			cell.Parent = this;
			_cells.Insert(index < 0 ? _cells.Count : index, cell);
			cell.SendAppearing();
			// The row shows on the next layout pass, once the code that added the items has run (a paged list asks for more then).
			var principal = System.Threading.SynchronizationContext.Current;
			if (principal != null)
				principal.Post(_ => ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item)), null);
			else
				ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(item));
		}
	}

	public abstract class TableSectionBase : BindableObject
	{
		public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TableSectionBase), null);

		protected TableSectionBase()
		{
		}

		protected TableSectionBase(string title)
		{
			Title = title;
		}

		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}
	}

	public abstract class TableSectionBase<T> : TableSectionBase, IList<T>, INotifyCollectionChanged where T : BindableObject
	{
		readonly ObservableCollection<T> _children = new ObservableCollection<T>();

		protected TableSectionBase()
		{
			_children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
		}

		protected TableSectionBase(string title) : base(title)
		{
			_children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
		}

		public event NotifyCollectionChangedEventHandler CollectionChanged;

		public T this[int index] { get => _children[index]; set => _children[index] = value; }
		public int Count => _children.Count;
		public bool IsReadOnly => false;
		public void Add(T item) => _children.Add(item);
		public void Clear() => _children.Clear();
		public bool Contains(T item) => _children.Contains(item);
		public void CopyTo(T[] array, int arrayIndex) => _children.CopyTo(array, arrayIndex);
		public IEnumerator<T> GetEnumerator() => _children.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => _children.GetEnumerator();
		public int IndexOf(T item) => _children.IndexOf(item);
		public void Insert(int index, T item) => _children.Insert(index, item);
		public bool Remove(T item) => _children.Remove(item);
		public void RemoveAt(int index) => _children.RemoveAt(index);
	}

	public sealed class TableSection : TableSectionBase<Cell>
	{
		public TableSection()
		{
		}

		public TableSection(string title) : base(title)
		{
		}
	}

	public sealed class TableRoot : TableSectionBase<TableSection>
	{
		public TableRoot()
		{
		}

		public TableRoot(string title) : base(title)
		{
		}
	}

	public class TableView : View
	{
		public static readonly BindableProperty IntentProperty = BindableProperty.Create(nameof(Intent), typeof(TableIntent), typeof(TableView), TableIntent.Data);
		public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(TableView), false);

		TableRoot _root;
		readonly List<Cell> _cells = new List<Cell>();

		public TableView()
		{
			Root = new TableRoot();
		}

		public TableIntent Intent
		{
			get { return (TableIntent)GetValue(IntentProperty); }
			set { SetValue(IntentProperty, value); }
		}

		public bool HasUnevenRows
		{
			get { return (bool)GetValue(HasUnevenRowsProperty); }
			set { SetValue(HasUnevenRowsProperty, value); }
		}

		public TableRoot Root
		{
			get { return _root; }
			set
			{
				if (_root != null)
					_root.CollectionChanged -= OnRootChanged;
				_root = value;
				if (_root != null)
					_root.CollectionChanged += OnRootChanged;
				OnRootChanged(this, null);
				OnPropertyChanged();
			}
		}

		void OnRootChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			var sections = _root ?? Enumerable.Empty<TableSection>();
			foreach (var section in sections)
			{
				section.CollectionChanged -= OnRootChanged;
				section.CollectionChanged += OnRootChanged;
			}
			var cells = sections.SelectMany(s => s).ToList();
			foreach (var cell in _cells.Except(cells).ToList())
			{
				_cells.Remove(cell);
				RemoveLogicalChild(cell);
				cell.SendDisappearing();
			}
			foreach (var cell in cells.Except(_cells).ToList())
			{
				_cells.Add(cell);
				AddLogicalChild(cell);
				cell.SendAppearing();
			}
		}
	}
}
