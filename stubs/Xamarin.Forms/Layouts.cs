// Stand-in for Xamarin.Forms: layouts and containers (children parented, attached properties stored; no layout engine).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Xamarin.Forms
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ContentPropertyAttribute : Attribute
	{
		public ContentPropertyAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}

	public abstract class Layout : View
	{
		public static readonly BindableProperty PaddingProperty = BindableProperty.Create(nameof(Padding), typeof(Thickness), typeof(Layout), default(Thickness));
		public static readonly BindableProperty IsClippedToBoundsProperty = BindableProperty.Create(nameof(IsClippedToBounds), typeof(bool), typeof(Layout), false);

		public Thickness Padding
		{
			get { return (Thickness)GetValue(PaddingProperty); }
			set { SetValue(PaddingProperty, value); }
		}

		public bool IsClippedToBounds
		{
			get { return (bool)GetValue(IsClippedToBoundsProperty); }
			set { SetValue(IsClippedToBoundsProperty, value); }
		}

		/// <summary>
		/// Empty here, so adding or removing children starts no layout. In Xamarin.Forms, this
		/// starts a new layout pass.
		/// </summary>
		protected virtual void InvalidateLayout()
		{
		}
	}

	[ContentProperty("Children")]
	public abstract class Layout<T> : Layout where T : View
	{
		IList<T> _children;

		public IList<T> Children => _children ?? (_children = CreateChildren());

		internal virtual IList<T> CreateChildren() => new ElementCollection<T>(this, c => InvalidateLayout(), c => InvalidateLayout());
	}

	public class TemplatedView : Layout
	{
	}

	[ContentProperty("Content")]
	public class ContentView : TemplatedView
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ContentView), null,
			propertyChanged: (b, o, n) =>
			{
				((Element)b).RemoveLogicalChild((Element)o);
				((Element)b).AddLogicalChild((Element)n);
			});

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}
	}

	[ContentProperty("Content")]
	public class ScrollView : Layout
	{
		public static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(ScrollView), null,
			propertyChanged: (b, o, n) =>
			{
				((Element)b).RemoveLogicalChild((Element)o);
				((Element)b).AddLogicalChild((Element)n);
			});

		public View Content
		{
			get { return (View)GetValue(ContentProperty); }
			set { SetValue(ContentProperty, value); }
		}
	}

	public class Frame : ContentView
	{
		public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(Frame), true);
		public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(float), typeof(Frame), -1f);

		public bool HasShadow
		{
			get { return (bool)GetValue(HasShadowProperty); }
			set { SetValue(HasShadowProperty, value); }
		}

		public float CornerRadius
		{
			get { return (float)GetValue(CornerRadiusProperty); }
			set { SetValue(CornerRadiusProperty, value); }
		}
	}

	public class RefreshView : ContentView
	{
		/// <summary>
		/// Setting IsRefreshing to true only stores the value here, while Xamarin.Forms raises
		/// Refreshing and executes Command.
		/// </summary>
		public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(RefreshView), false, BindingMode.TwoWay);
		public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(RefreshView), null);

		public bool IsRefreshing
		{
			get { return (bool)GetValue(IsRefreshingProperty); }
			set { SetValue(IsRefreshingProperty, value); }
		}

		public System.Windows.Input.ICommand Command
		{
			get { return (System.Windows.Input.ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}
	}

	public enum StackOrientation
	{
		Vertical,
		Horizontal
	}

	public class StackLayout : Layout<View>
	{
		public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(StackLayout), StackOrientation.Vertical);
		public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(StackLayout), 6d);

		public StackOrientation Orientation
		{
			get { return (StackOrientation)GetValue(OrientationProperty); }
			set { SetValue(OrientationProperty, value); }
		}

		public double Spacing
		{
			get { return (double)GetValue(SpacingProperty); }
			set { SetValue(SpacingProperty, value); }
		}
	}

	#region Grid

	public enum GridUnitType
	{
		Absolute,
		Star,
		Auto
	}

	public struct GridLength
	{
		public GridLength(double value) : this(value, GridUnitType.Absolute)
		{
		}

		public GridLength(double value, GridUnitType type)
		{
			if (value < 0 || double.IsNaN(value))
				throw new ArgumentException("value is less than 0 or is not a number", nameof(value));
			Value = value;
			GridUnitType = type;
		}

		public static GridLength Auto => new GridLength(1, GridUnitType.Auto);
		public static GridLength Star => new GridLength(1, GridUnitType.Star);

		public double Value { get; }
		public GridUnitType GridUnitType { get; }

		public static implicit operator GridLength(double absoluteValue) => new GridLength(absoluteValue);
	}

	public interface IDefinition
	{
	}

	public sealed class RowDefinition : BindableObject, IDefinition
	{
		public static readonly BindableProperty HeightProperty = BindableProperty.Create(nameof(Height), typeof(GridLength), typeof(RowDefinition), GridLength.Star);

		public GridLength Height
		{
			get { return (GridLength)GetValue(HeightProperty); }
			set { SetValue(HeightProperty, value); }
		}
	}

	public sealed class ColumnDefinition : BindableObject, IDefinition
	{
		public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(GridLength), typeof(ColumnDefinition), GridLength.Star);

		public GridLength Width
		{
			get { return (GridLength)GetValue(WidthProperty); }
			set { SetValue(WidthProperty, value); }
		}
	}

	public class DefinitionCollection<T> : List<T> where T : IDefinition
	{
	}

	public sealed class RowDefinitionCollection : DefinitionCollection<RowDefinition>
	{
	}

	public sealed class ColumnDefinitionCollection : DefinitionCollection<ColumnDefinition>
	{
	}

	public class Grid : Layout<View>
	{
		public static readonly BindableProperty RowProperty = BindableProperty.CreateAttached("Row", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty RowSpanProperty = BindableProperty.CreateAttached("RowSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty ColumnProperty = BindableProperty.CreateAttached("Column", typeof(int), typeof(Grid), 0);
		public static readonly BindableProperty ColumnSpanProperty = BindableProperty.CreateAttached("ColumnSpan", typeof(int), typeof(Grid), 1);
		public static readonly BindableProperty RowSpacingProperty = BindableProperty.Create(nameof(RowSpacing), typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty ColumnSpacingProperty = BindableProperty.Create(nameof(ColumnSpacing), typeof(double), typeof(Grid), 6d);
		public static readonly BindableProperty RowDefinitionsProperty = BindableProperty.Create(nameof(RowDefinitions), typeof(RowDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: b => new RowDefinitionCollection());
		public static readonly BindableProperty ColumnDefinitionsProperty = BindableProperty.Create(nameof(ColumnDefinitions), typeof(ColumnDefinitionCollection), typeof(Grid), null,
			defaultValueCreator: b => new ColumnDefinitionCollection());

		public interface IGridList<T> : IList<T> where T : View
		{
			void Add(View view, int left, int top);
			void Add(View view, int left, int right, int top, int bottom);
		}

		sealed class GridElementCollection : ElementCollection<View>, IGridList<View>
		{
			public GridElementCollection(Grid owner) : base(owner)
			{
			}

			public void Add(View view, int left, int top)
			{
				Add(view, left, left + 1, top, top + 1);
			}

			public void Add(View view, int left, int right, int top, int bottom)
			{
				// Every range error here names left as the parameter, and a null view fails inside
				// SetColumn. Xamarin.Forms names the offending argument (top, right or bottom) and
				// throws ArgumentNullException for a null view.
				if (left < 0 || top < 0 || left >= right || top >= bottom)
					throw new ArgumentOutOfRangeException(nameof(left));
				SetColumn(view, left);
				SetColumnSpan(view, right - left);
				SetRow(view, top);
				SetRowSpan(view, bottom - top);
				Add(view);
			}
		}

		public new IGridList<View> Children => (IGridList<View>)base.Children;

		internal override IList<View> CreateChildren() => new GridElementCollection(this);

		public RowDefinitionCollection RowDefinitions
		{
			get { return (RowDefinitionCollection)GetValue(RowDefinitionsProperty); }
			set { SetValue(RowDefinitionsProperty, value); }
		}

		public ColumnDefinitionCollection ColumnDefinitions
		{
			get { return (ColumnDefinitionCollection)GetValue(ColumnDefinitionsProperty); }
			set { SetValue(ColumnDefinitionsProperty, value); }
		}

		public double RowSpacing
		{
			get { return (double)GetValue(RowSpacingProperty); }
			set { SetValue(RowSpacingProperty, value); }
		}

		public double ColumnSpacing
		{
			get { return (double)GetValue(ColumnSpacingProperty); }
			set { SetValue(ColumnSpacingProperty, value); }
		}

		public static void SetRow(BindableObject bindable, int value) => bindable.SetValue(RowProperty, value);
		public static void SetRowSpan(BindableObject bindable, int value) => bindable.SetValue(RowSpanProperty, value);
		public static void SetColumn(BindableObject bindable, int value) => bindable.SetValue(ColumnProperty, value);
		public static void SetColumnSpan(BindableObject bindable, int value) => bindable.SetValue(ColumnSpanProperty, value);
	}

	#endregion

	#region RelativeLayout

	public sealed class Constraint
	{
		/// <summary>
		/// The measure is only stored, because there is no layout pass to evaluate it.
		/// Xamarin.Forms computes each constraint against the parent during layout.
		/// </summary>
		readonly Func<RelativeLayout, double> _measure;

		Constraint(Func<RelativeLayout, double> measure)
		{
			_measure = measure;
		}

		public static Constraint Constant(double size) => new Constraint(p => size);

		public static Constraint RelativeToParent(Func<RelativeLayout, double> measure) => new Constraint(measure);
	}

	public class RelativeLayout : Layout<View>
	{
		public static readonly BindableProperty XConstraintProperty = BindableProperty.CreateAttached("XConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty YConstraintProperty = BindableProperty.CreateAttached("YConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty WidthConstraintProperty = BindableProperty.CreateAttached("WidthConstraint", typeof(Constraint), typeof(RelativeLayout), null);
		public static readonly BindableProperty HeightConstraintProperty = BindableProperty.CreateAttached("HeightConstraint", typeof(Constraint), typeof(RelativeLayout), null);

		public interface IRelativeList<T> : IList<T> where T : View
		{
			void Add(T view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null);
		}

		sealed class RelativeElementCollection : ElementCollection<View>, IRelativeList<View>
		{
			public RelativeElementCollection(RelativeLayout owner) : base(owner)
			{
			}

			public void Add(View view, Constraint xConstraint = null, Constraint yConstraint = null, Constraint widthConstraint = null, Constraint heightConstraint = null)
			{
				view.SetValue(XConstraintProperty, xConstraint);
				view.SetValue(YConstraintProperty, yConstraint);
				view.SetValue(WidthConstraintProperty, widthConstraint);
				view.SetValue(HeightConstraintProperty, heightConstraint);
				base.Add(view);
			}
		}

		public new IRelativeList<View> Children => (IRelativeList<View>)base.Children;

		internal override IList<View> CreateChildren() => new RelativeElementCollection(this);
	}

	#endregion
}
