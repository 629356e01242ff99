/*
 * Extends Entry with bindable settings for font, border, placeholder color, maximum length, return
 * key type and return key command. It also adds plain properties and delegate fields for the
 * return key and for left and right swipes. The class itself only stores these values;
 * RaiseReturnKeyPressed and the swipe methods are how callers fire the matching callbacks.
 */
using System;
using System.Windows.Input;
using TempoMobile.Core.Enumerations;
using Xamarin.Forms;
using TempoMobile.Core;

namespace TempoMobile.Controls
{
	public class SMEntry : Entry
	{
		public static readonly BindableProperty FontProperty = BindableProperty.Create<SMEntry, Font>(bp => bp.Font, default(Font));
		public static readonly BindableProperty HasBorderProperty = BindableProperty.Create<SMEntry, bool>(bp => bp.HasBorder, true);
		public static readonly BindableProperty PlaceholderTextColorProperty = BindableProperty.Create<SMEntry, Color>(bp => bp.PlaceholderTextColor, Color.Default);
		/// <summary>
		/// The default of int.MaxValue leaves the length effectively unlimited.
		/// </summary>
		public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create<SMEntry, int>(bp => bp.MaxLength, int.MaxValue);
		/// <summary>
		/// Nullable, so null can mean that no return key type has been chosen.
		/// </summary>
		public static readonly BindableProperty ReturnKeyTypeProperty = BindableProperty.Create<SMEntry, ReturnKeyType?>(bp => bp.ReturnKey, null);
		public static readonly BindableProperty ReturnKeyActionCommandProperty = BindableProperty.Create<SMEntry, ICommand>(bp => bp.ReturnKeyActionCommand, null);

		/// <summary>
		/// A public delegate field, so assigning with = replaces any earlier handler instead of
		/// adding to it.
		/// </summary>
		public Action OnReturnKeyPressed;

		public int MaxLength { get { return (int)GetValue(MaxLengthProperty); } set { SetValue(MaxLengthProperty, value); } }

		public Font Font
		{
			get
			{
				return (Font)GetValue(FontProperty);
			}
			set
			{
				SetValue(FontProperty, value);
			}
		}

		public bool HasBorder { get { return (bool)GetValue(HasBorderProperty); } set { SetValue(HasBorderProperty, value); } }

		public Color PlaceholderTextColor { get { return (Color)GetValue(PlaceholderTextColorProperty); } set { SetValue(PlaceholderTextColorProperty, value); } }

		/// <summary>
		/// Plain properties, not bindable, so bindings cannot target them and changing them raises
		/// no notification.
		/// </summary>
		public bool TextSuggestionsActivate { get; set; }

		public double TextSize { get; set; }

		public ReturnKeyType? ReturnKey { get { return (ReturnKeyType?)GetValue(ReturnKeyTypeProperty); } set { SetValue(ReturnKeyTypeProperty, value); } }

		public ICommand ReturnKeyActionCommand { get { return (ICommand)GetValue(ReturnKeyActionCommandProperty); } set { SetValue(ReturnKeyActionCommandProperty, value); } }

		public bool HideBorder { get; set; }

		public EventHandler LeftSwipe;

		public EventHandler RightSwipe;

		public void RaiseReturnKeyPressed()
		{
			if (OnReturnKeyPressed != null)
				OnReturnKeyPressed();
		}

		/// <summary>
		/// Re-raises the event with this entry as sender and drops the incoming sender. Being
		/// internal, it can be called only from within this assembly.
		/// </summary>
		internal void OnLeftSwipe(object sender, EventArgs e)
		{
			LeftSwipe?.Invoke(this, e);
		}

		internal void OnRightSwipe(object sender, EventArgs e)
		{
			RightSwipe?.Invoke(this, e);
		}
	}
}
