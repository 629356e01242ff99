// Stand-in for Xamarin.Forms: Element, NavigableElement, VisualElement, View (parents, BindingContext inheritance, styles, no layout engine).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Xamarin.Forms
{
	public class Element : BindableObject
	{
		Element _parent;
		internal readonly List<Element> LogicalChildren = new List<Element>();

		public Element Parent
		{
			get { return _parent; }
			set
			{
				if (_parent == value)
					return;
				_parent = value;
				// Setting Parent to null keeps the old inherited BindingContext here, while
				// Xamarin.Forms resets it to null. No PropertyChanged is raised for Parent either.
				if (value != null)
					SetInheritedBindingContext(this, value.BindingContext);
				OnParentSet();
			}
		}

		protected virtual void OnParentSet()
		{
		}

		internal void AddLogicalChild(Element child)
		{
			if (child == null)
				return;
			LogicalChildren.Add(child);
			child.Parent = this;
		}

		internal void RemoveLogicalChild(Element child)
		{
			if (child == null)
				return;
			LogicalChildren.Remove(child);
			if (child.Parent == this)
				child.Parent = null;
		}

		protected override void OnBindingContextChanged()
		{
			foreach (var child in LogicalChildren.ToArray())
				SetInheritedBindingContext(child, BindingContext);
			base.OnBindingContextChanged();
		}
	}

	// A collection whose items become logical children of its owner (and get its BindingContext).
	internal class ElementCollection<T> : ObservableCollection<T>
	{
		readonly Element _owner;
		readonly Action<T> _added;
		readonly Action<T> _removed;

		public ElementCollection(Element owner, Action<T> added = null, Action<T> removed = null)
		{
			_owner = owner;
			_added = added;
			_removed = removed;
		}

		protected override void InsertItem(int index, T item)
		{
			base.InsertItem(index, item);
			Added(item);
		}

		protected override void SetItem(int index, T item)
		{
			Removed(this[index]);
			base.SetItem(index, item);
			Added(item);
		}

		protected override void RemoveItem(int index)
		{
			var item = this[index];
			base.RemoveItem(index);
			Removed(item);
		}

		protected override void ClearItems()
		{
			var items = this.ToList();
			base.ClearItems();
			foreach (var item in items)
				Removed(item);
		}

		void Added(T item)
		{
			_owner.AddLogicalChild(item as Element);
			_added?.Invoke(item);
		}

		void Removed(T item)
		{
			_owner.RemoveLogicalChild(item as Element);
			_removed?.Invoke(item);
		}
	}

	public class NavigableElement : Element
	{
		public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
			propertyChanged: (b, o, n) =>
			{
				((Style)o)?.Unapply((BindableObject)b);
				((Style)n)?.Apply((BindableObject)b);
			});

		INavigation _navigation;

		public Style Style
		{
			get { return (Style)GetValue(StyleProperty); }
			set { SetValue(StyleProperty, value); }
		}

		public INavigation Navigation => _navigation ?? (_navigation = new NavigationProxy(this));
	}

	public class FocusEventArgs : EventArgs
	{
		public FocusEventArgs(VisualElement visualElement, bool isFocused)
		{
			VisualElement = visualElement;
			IsFocused = isFocused;
		}

		public VisualElement VisualElement { get; }
		public bool IsFocused { get; }
	}

	public struct SizeRequest
	{
	}

	public class VisualElement : NavigableElement
	{
		public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
		public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
		public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
		public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d,
			coerceValue: (b, v) => Math.Min(1, Math.Max(0, (double)v)));
		public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(VisualElement), -1d);
		public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(double), typeof(VisualElement), -1d);

		ResourceDictionary _resources;
		IList<Behavior> _behaviors;

		public Color BackgroundColor
		{
			get { return (Color)GetValue(BackgroundColorProperty); }
			set { SetValue(BackgroundColorProperty, value); }
		}

		public bool IsVisible
		{
			get { return (bool)GetValue(IsVisibleProperty); }
			set { SetValue(IsVisibleProperty, value); }
		}

		public bool IsEnabled
		{
			get { return (bool)GetValue(IsEnabledProperty); }
			set { SetValue(IsEnabledProperty, value); }
		}

		public bool InputTransparent
		{
			get { return (bool)GetValue(InputTransparentProperty); }
			set { SetValue(InputTransparentProperty, value); }
		}

		public double Opacity
		{
			get { return (double)GetValue(OpacityProperty); }
			set { SetValue(OpacityProperty, value); }
		}

		public double WidthRequest
		{
			get { return (double)GetValue(WidthRequestProperty); }
			set { SetValue(WidthRequestProperty, value); }
		}

		public double HeightRequest
		{
			get { return (double)GetValue(HeightRequestProperty); }
			set { SetValue(HeightRequestProperty, value); }
		}

		public double MinimumHeightRequest
		{
			get { return (double)GetValue(MinimumHeightRequestProperty); }
			set { SetValue(MinimumHeightRequestProperty, value); }
		}

		public double Width => (double)GetValue(WidthProperty);

		public double Height => (double)GetValue(HeightProperty);

		public ResourceDictionary Resources
		{
			get { return _resources ?? (_resources = new ResourceDictionary()); }
			set { _resources = value; }
		}

		public IList<Behavior> Behaviors => _behaviors ?? (_behaviors = new ElementCollection<Behavior>(this, b => b.AttachTo(this), b => b.DetachFrom(this)));

		public event EventHandler SizeChanged;
		public event EventHandler<FocusEventArgs> Unfocused;

		// No native picker opens here; whoever drives the app closes it with Unfocus().
		public bool Focus() => true;

		/// <summary>
		/// Raises Unfocused on every call. In Xamarin.Forms, Unfocus does nothing unless the
		/// element has focus, and the event follows the platform losing focus.
		/// </summary>
		public void Unfocus() => Unfocused?.Invoke(this, new FocusEventArgs(this, false));

		/// <summary>
		/// Raises SizeChanged but sets no size, so Width and Height keep their default of -1 here.
		/// In Xamarin.Forms, this method's body is empty, and the layout pass sets the size and
		/// raises SizeChanged itself.
		/// </summary>
		protected virtual void OnSizeAllocated(double width, double height)
		{
			SizeChanged?.Invoke(this, EventArgs.Empty);
		}

		protected virtual SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			return default(SizeRequest);
		}
	}

	public class View : VisualElement
	{
		public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
		public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));

		IList<IGestureRecognizer> _gestureRecognizers;

		public LayoutOptions HorizontalOptions
		{
			get { return (LayoutOptions)GetValue(HorizontalOptionsProperty); }
			set { SetValue(HorizontalOptionsProperty, value); }
		}

		public LayoutOptions VerticalOptions
		{
			get { return (LayoutOptions)GetValue(VerticalOptionsProperty); }
			set { SetValue(VerticalOptionsProperty, value); }
		}

		public Thickness Margin
		{
			get { return (Thickness)GetValue(MarginProperty); }
			set { SetValue(MarginProperty, value); }
		}

		public IList<IGestureRecognizer> GestureRecognizers => _gestureRecognizers ?? (_gestureRecognizers = new ElementCollection<IGestureRecognizer>(this));
	}

	public abstract class Behavior : BindableObject
	{
		internal abstract void AttachTo(BindableObject bindable);
		internal abstract void DetachFrom(BindableObject bindable);
	}

	public abstract class Behavior<T> : Behavior where T : BindableObject
	{
		internal override void AttachTo(BindableObject bindable) => OnAttachedTo((T)bindable);
		internal override void DetachFrom(BindableObject bindable) => OnDetachingFrom((T)bindable);

		protected virtual void OnAttachedTo(T bindable)
		{
		}

		protected virtual void OnDetachingFrom(T bindable)
		{
		}
	}
}
