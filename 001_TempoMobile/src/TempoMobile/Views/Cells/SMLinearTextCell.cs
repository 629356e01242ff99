/*
 * A fixed-height table row with a start-aligned main text, an end-aligned secondary text and an
 * optional disclosure arrow, built once in the constructor by GetTableCell. Each bindable property
 * reaches the screen in two ways: its propertyChanged callback writes the new value straight into
 * the matching child control, and each child also binds to a path of the same name on the binding
 * context the cell hands down to its view. Taps are handled in two ways as well. The gesture
 * recognizer's own command binding runs with the bound item as parameter, and OnTapped runs the
 * cell's ClickCommand with a null parameter while the cell is on screen.
 */
using FormsGravity = Xamarin.Forms.StackOrientation;
using FormsOption = Xamarin.Forms.LayoutOptions;
using System.Windows.Input;
using System;
using Xamarin.Forms;
using FormsColor = FenveRix.Extensions.ColorExtensions;
using FenveRix.Extensions;

namespace TempoMobile.Views.Cells
{
	public class SMLinearTextCell : ViewCell
	{
		/// <summary>
		/// Defaults to an empty string; the callback only fires on a change, so the label keeps its
		/// empty text until a value is set.
		/// </summary>
		public static readonly BindableProperty MainLabelProperty = BindableProperty.Create(nameof(MainLabel), typeof(string), typeof(SMLinearTextCell), string.Empty, propertyChanged: (bindable, oldValue, newValue) => OnMainLabelChanged(bindable, (string)oldValue, (string)newValue));
		public string MainLabel
		{
			get { return (string)GetValue(MainLabelProperty); }
			set { SetValue(MainLabelProperty, value); }
		}

		public static readonly BindableProperty SecondaryLabelProperty = BindableProperty.Create(nameof(SecondaryLabel), typeof(string), typeof(SMLinearTextCell), string.Empty, propertyChanged: (bindable, oldValue, newValue) => OnSecondaryLabelChanged(bindable, (string)oldValue, (string)newValue));
		public string SecondaryLabel
		{
			get { return (string)GetValue(SecondaryLabelProperty); }
			set { SetValue(SecondaryLabelProperty, value); }
		}

		/// <summary>
		/// No default and no callback: OnTapped reads it at each tap, so a replaced command takes
		/// effect on the next tap.
		/// </summary>
		public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(SMLinearTextCell));
		public ICommand ClickCommand
		{
			get { return (ICommand)GetValue(ClickCommandProperty); }
			set { SetValue(ClickCommandProperty, value); }
		}

		/// <summary>
		/// Defaults to false, so the arrow stays hidden until this is set or ShowDisclosure is
		/// called.
		/// </summary>
		public static readonly BindableProperty DisclosureVisibilityProperty = BindableProperty.Create(nameof(DisclosureVisibility), typeof(bool), typeof(SMLinearTextCell), false, propertyChanged: (bindable, oldValue, newValue) => OnDisclosureVisibilityChanged(bindable, (bool)oldValue, (bool)newValue));
		public bool DisclosureVisibility 
		{ 
			get { return (bool)GetValue(DisclosureVisibilityProperty); }
			set { SetValue(DisclosureVisibilityProperty, value); }
		}

		Label _labelMain;
		Label _labelSecondary;
		Image _disclosure;

		TapGestureRecognizer _tapGestureRecognizer;

		public SMLinearTextCell()
		{
			View = GetTableCell();
		}

		/// <summary>
		/// Changes the image directly without updating DisclosureVisibility, so a later change of
		/// that property or its binding overrides it; returns the cell for chaining.
		/// </summary>
		public SMLinearTextCell ShowDisclosure()
		{
			_disclosure.IsVisible = true;

			return this;
		}

		public SMLinearTextCell HideDisclosure()
		{
			_disclosure.IsVisible = false;

			return this;
		}

		#region Gestures

		/// <summary>
		/// Paired with OnDisappearing so each appearance adds exactly one handler; without the
		/// removal a row shown repeatedly would run OnTapped once per stacked subscription.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();

			_tapGestureRecognizer.Tapped += OnTapped;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			_tapGestureRecognizer.Tapped -= OnTapped;
		}

		#endregion

		#region Styles 

		/// <summary>
		/// Must run before any callback or Show/HideDisclosure, since those dereference the fields
		/// it assigns; the constructor guarantees that.
		/// </summary>
		Xamarin.Forms.View GetTableCell()
		{
			_labelMain = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = FormsColor.TextColorGrayDarker(),
				Opacity = FormsColor.OpacityMedium(),
				HorizontalOptions = FormsOption.StartAndExpand,
				VerticalOptions = FormsOption.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap
			};

			// Without a source, this binding resolves against the inherited binding context (the
			// row's item), not the cell's own MainLabel; OnMainLabelChanged covers values set on
			// the cell.
			_labelMain.SetBinding(Label.TextProperty, nameof(MainLabel));

			// Placed in the star column and end-aligned with tail truncation, so when space is
			// short this text is cut while the NoWrap main label keeps its full width.
			_labelSecondary = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = FormsColor.TextColorGrayDarker(),
				Opacity = FormsColor.OpacityMedium(),
				VerticalOptions = FormsOption.CenterAndExpand,
				HorizontalOptions = FormsOption.EndAndExpand,
				HorizontalTextAlignment = TextAlignment.End,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation
			};

			_labelSecondary.SetBinding(Label.TextProperty, nameof(SecondaryLabel));

			// The theme is read once here: Light or Unspecified gives resource "disclosure", any
			// other theme "disclosure_dark"; a theme change later does not swap it. IsVisible
			// reads the default false, since nothing has been set yet.
			_disclosure = new Image()
			{
				HeightRequest = 20.ToPlatformUnits(),
				WidthRequest = 20.ToPlatformUnits(),
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource($"disclosure{(Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified ? string.Empty : "_dark")}"),
				HorizontalOptions = FormsOption.End,
				VerticalOptions = FormsOption.CenterAndExpand,
				IsVisible = DisclosureVisibility
			};

			_disclosure.SetBinding(VisualElement.IsVisibleProperty, nameof(DisclosureVisibility));

			// Padding is 15 left and right, 0 top and bottom; columns are Auto | Star | Auto.
			var cellGrid = new Grid
			{
				Padding = new Thickness(15, 0),
				ColumnSpacing = 20.ToPlatformUnits(),
				VerticalOptions = FormsOption.FillAndExpand,
				HorizontalOptions = FormsOption.FillAndExpand,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto }, //labelprimary
					new ColumnDefinition { Width = GridLength.Star }, //labelsecondary
					new ColumnDefinition { Width = GridLength.Auto }, //disclosure
				}
			};

			// The main label gets no column call and so stays in column 0.
			Grid.SetColumn(_labelSecondary, 1);
			Grid.SetColumn(_disclosure, 2);

			cellGrid.Children.Add(_labelMain);
			cellGrid.Children.Add(_labelSecondary);
			cellGrid.Children.Add(_disclosure);

			// Bound to a ClickCommand path on the binding context, with "." passing the item
			// itself as parameter, a route separate from OnTapped.
			_tapGestureRecognizer = new TapGestureRecognizer();
			
			_tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ClickCommand));
			_tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

			cellGrid.GestureRecognizers.Add(_tapGestureRecognizer);

			// Sets a fixed row height of 50 for this cell.
			Height = 50;

			return cellGrid;
		}

		/// <summary>
		/// Callbacks cast the bindable back to this cell and copy the new value to its child;
		/// oldValue is unused.
		/// </summary>
		static void OnMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
		{
			((SMLinearTextCell)bindable)._labelMain.Text = newValue;
		}

		static void OnSecondaryLabelChanged(BindableObject bindable, string oldValue, string newValue)
		{
			((SMLinearTextCell)bindable)._labelSecondary.Text = newValue;
		}

		static void OnDisclosureVisibilityChanged(BindableObject bindable, bool oldValue, bool newValue)
		{
			((SMLinearTextCell)bindable)._disclosure.IsVisible = newValue;
		}

		#endregion

		/// <summary>
		/// Does nothing when ClickCommand is null or CanExecute(null) is false; both calls pass
		/// null, not the item.
		/// </summary>
		void OnTapped(object sender, EventArgs e)
		{
			if (ClickCommand != null)
			{
				if (ClickCommand.CanExecute(null) == true)
				{
					ClickCommand.Execute(null);
				}
			}
		}
	}
}
