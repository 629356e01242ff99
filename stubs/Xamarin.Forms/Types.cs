// Stand-in for Xamarin.Forms: value types, enums and event arguments the app uses.
using System;

namespace Xamarin.Forms
{
	public struct Thickness
	{
		public Thickness(double uniformSize) : this(uniformSize, uniformSize, uniformSize, uniformSize)
		{
		}

		public Thickness(double horizontalSize, double verticalSize) : this(horizontalSize, verticalSize, horizontalSize, verticalSize)
		{
		}

		public Thickness(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public double Left { get; set; }
		public double Top { get; set; }
		public double Right { get; set; }
		public double Bottom { get; set; }

		public static implicit operator Thickness(double uniformSize) => new Thickness(uniformSize);
	}

	internal enum LayoutAlignment
	{
		Start,
		Center,
		End,
		Fill
	}

	/// <summary>
	/// Alignment and expand flag stay private here, with no public constructor or properties,
	/// unlike Xamarin.Forms, where LayoutAlignment is public and LayoutOptions exposes Alignment
	/// and Expands.
	/// </summary>
	public struct LayoutOptions
	{
		readonly LayoutAlignment _alignment;
		readonly bool _expands;

		LayoutOptions(LayoutAlignment alignment, bool expands)
		{
			_alignment = alignment;
			_expands = expands;
		}

		public static readonly LayoutOptions Start = new LayoutOptions(LayoutAlignment.Start, false);
		public static readonly LayoutOptions Center = new LayoutOptions(LayoutAlignment.Center, false);
		public static readonly LayoutOptions End = new LayoutOptions(LayoutAlignment.End, false);
		public static readonly LayoutOptions Fill = new LayoutOptions(LayoutAlignment.Fill, false);
		public static readonly LayoutOptions StartAndExpand = new LayoutOptions(LayoutAlignment.Start, true);
		public static readonly LayoutOptions CenterAndExpand = new LayoutOptions(LayoutAlignment.Center, true);
		public static readonly LayoutOptions EndAndExpand = new LayoutOptions(LayoutAlignment.End, true);
		public static readonly LayoutOptions FillAndExpand = new LayoutOptions(LayoutAlignment.Fill, true);
	}

	/// <summary>
	/// An empty struct in this stub, unlike Xamarin.Forms, whose Font carries a family, size and
	/// attributes.
	/// </summary>
	public struct Font
	{
	}

	public class Keyboard
	{
		public static Keyboard Default { get; } = new Keyboard();
		public static Keyboard Url { get; } = new Keyboard();
	}

	public enum Aspect
	{
		AspectFit,
		AspectFill,
		Fill
	}

	[Flags]
	public enum FontAttributes
	{
		None = 0,
		Bold = 1,
		Italic = 2
	}

	public enum LineBreakMode
	{
		NoWrap,
		WordWrap,
		CharacterWrap,
		HeadTruncation,
		TailTruncation,
		MiddleTruncation
	}

	public enum TextAlignment
	{
		Start,
		Center,
		End
	}

	/// <summary>
	/// Only the first five sizes are defined; Xamarin.Forms also has Body, Header, Title, Subtitle
	/// and Caption, which the XAML loader here will not recognise as sizes.
	/// </summary>
	public enum NamedSize
	{
		Default,
		Micro,
		Small,
		Medium,
		Large
	}

	public enum OSAppTheme
	{
		Unspecified,
		Light,
		Dark
	}

	public enum SeparatorVisibility
	{
		Default,
		None
	}

	public enum ListViewCachingStrategy
	{
		RetainElement,
		RecycleElement
	}

	public enum TableIntent
	{
		Menu,
		Settings,
		Form,
		Data
	}

	public enum ToolbarItemOrder
	{
		Default,
		Primary,
		Secondary
	}

	public enum ScrollToPosition
	{
		MakeVisible,
		Start,
		Center,
		End
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string oldTextValue, string newTextValue)
		{
			OldTextValue = oldTextValue;
			NewTextValue = newTextValue;
		}

		public string OldTextValue { get; }
		public string NewTextValue { get; }
	}

	public class ToggledEventArgs : EventArgs
	{
		public ToggledEventArgs(bool value)
		{
			Value = value;
		}

		public bool Value { get; }
	}

	public class SelectedItemChangedEventArgs : EventArgs
	{
		public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex)
		{
			SelectedItem = selectedItem;
			SelectedItemIndex = selectedItemIndex;
		}

		public object SelectedItem { get; }
		public int SelectedItemIndex { get; }
	}

	public sealed class ItemVisibilityEventArgs : EventArgs
	{
		public ItemVisibilityEventArgs(object item)
		{
			Item = item;
		}

		public object Item { get; }
	}
}
