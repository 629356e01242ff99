/*
 * A fixed-height table row with a start-aligned text, a small image in the stretching middle
 * column and an optional disclosure arrow, all built once in the constructor. Its bindable
 * properties update the children in two ways: propertyChanged callbacks write into the child
 * controls, and the children also bind to same-named paths on the inherited binding context. Taps
 * run either through the recognizer's bound command, with the item as parameter, or through
 * OnTapped, which executes the cell's ClickCommand with null only between OnAppearing and
 * OnDisappearing.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using FormsColor = FenveRix.Extensions.ColorExtensions;
using FenveRix.Extensions;

namespace TempoMobile.Views.Cells
{
	public class SMLinearTextCellAndImage : ViewCell
	{
		/// <summary>
		/// Builds the children before anything else, so the callbacks and Show/HideDisclosure can
		/// rely on the fields being set.
		/// </summary>
		public SMLinearTextCellAndImage()
		{
			View = GetTableCell();
		}

		public static readonly BindableProperty MainLabelProperty = BindableProperty.Create(nameof(MainLabel), typeof(string), typeof(SMLinearTextCellAndImage), string.Empty, propertyChanged: (bindable, oldValue, newValue) => OnMainLabelChanged(bindable, (string)oldValue, (string)newValue));
		public string MainLabel
		{
			get { return (string)GetValue(MainLabelProperty); }
			set { SetValue(MainLabelProperty, value); }
		}

		/// <summary>
		/// Defaults to null, which leaves the image empty; each change is copied to _image by
		/// OnImageSourceChanged.
		/// </summary>
		public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(SMLinearTextCellAndImage), default(ImageSource), propertyChanged: (bindable, oldValue, newValue) => OnImageSourceChanged(bindable, (ImageSource)oldValue, (ImageSource)newValue));
		public ImageSource ImageSource
		{
			get { return (ImageSource)GetValue(ImageSourceProperty); }
			set { SetValue(ImageSourceProperty, value); }
		}

		/// <summary>
		/// Read only when a tap reaches OnTapped, so it may be set or swapped at any time.
		/// </summary>
		public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(SMLinearTextCellAndImage));
		public ICommand ClickCommand
		{
			get { return (ICommand)GetValue(ClickCommandProperty); }
			set { SetValue(ClickCommandProperty, value); }
		}

		/// <summary>
		/// False by default, keeping the arrow hidden until set.
		/// </summary>
		public static readonly BindableProperty DisclosureVisibilityProperty = BindableProperty.Create(nameof(DisclosureVisibility), typeof(bool), typeof(SMLinearTextCellAndImage), false, propertyChanged: (bindable, oldValue, newValue) => OnDisclosureVisibilityChanged(bindable, (bool)oldValue, (bool)newValue));
		public bool DisclosureVisibility
		{
			get { return (bool)GetValue(DisclosureVisibilityProperty); }
			set { SetValue(DisclosureVisibilityProperty, value); }
		}

		Label _labelMain;
		Image _image;
		Image _disclosure;

		TapGestureRecognizer _tapGestureRecognizer;

		/// <summary>
		/// Sets the arrow's visibility without touching DisclosureVisibility, so a later property
		/// or binding change wins; returns the cell so calls can chain.
		/// </summary>
		public SMLinearTextCellAndImage ShowDisclosure()
		{
			_disclosure.IsVisible = true;

			return this;
		}

		public SMLinearTextCellAndImage HideDisclosure()
		{
			_disclosure.IsVisible = false;

			return this;
		}

		#region Gestures

		/// <summary>
		/// Subscribing here and removing in OnDisappearing keeps one handler per visible cell;
		/// otherwise reappearing rows would execute the command several times per tap.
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
		/// Unlike the text-only cell, the main label has no opacity setting.
		/// </summary>
		Xamarin.Forms.View GetTableCell()
		{
			_labelMain = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = FormsColor.TextColorGrayDarker(),
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.NoWrap
			};

			_labelMain.SetBinding(Label.TextProperty, nameof(MainLabel));

			// 20 by 20 (converted by ToPlatformUnits) and AspectFill, so a non-square source is
			// cropped to fill the square; end-aligned within the star column.
			_image = new Image
			{
				HeightRequest = 20.ToPlatformUnits(),
				WidthRequest = 20.ToPlatformUnits(),
				Aspect = Aspect.AspectFill,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			_image.SetBinding(Image.SourceProperty, nameof(ImageSource));

			// The resource name is fixed at creation: "disclosure" for Light or Unspecified,
			// otherwise "disclosure_dark".
			_disclosure = new Image()
			{
				HeightRequest = 20.ToPlatformUnits(),
				WidthRequest = 20.ToPlatformUnits(),
				Aspect = Aspect.AspectFit,
				Source = ImageSource.FromResource($"disclosure{(Application.Current.RequestedTheme == OSAppTheme.Light || Application.Current.RequestedTheme == OSAppTheme.Unspecified ? string.Empty : "_dark")}"),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				IsVisible = DisclosureVisibility
			};

			_disclosure.SetBinding(VisualElement.IsVisibleProperty, nameof(DisclosureVisibility));

			// Horizontal padding 15, vertical 0; the Star middle column takes the width left over
			// by the two Auto columns.
			var cellGrid = new Grid
			{
				Padding = new Thickness(15, 0),
				ColumnSpacing = 20.ToPlatformUnits(),
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto }, //labelprimary
					new ColumnDefinition { Width = GridLength.Star }, //image
					new ColumnDefinition { Width = GridLength.Auto }, //disclosure
				}
			};

			Grid.SetColumn(_image, 1);
			Grid.SetColumn(_disclosure, 2);

			cellGrid.Children.Add(_labelMain);
			cellGrid.Children.Add(_image);
			cellGrid.Children.Add(_disclosure);

			// Its command comes from the ClickCommand path on the binding context with the item as
			// parameter, independent of the cell's own ClickCommand used in OnTapped.
			_tapGestureRecognizer = new TapGestureRecognizer();
			
			_tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, nameof(ClickCommand));
			_tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

			cellGrid.GestureRecognizers.Add(_tapGestureRecognizer);

			Height = 50;

			return cellGrid;
		}


		/// <summary>
		/// Each callback casts the bindable to this cell type and assigns the new value to the
		/// matching child; oldValue is ignored.
		/// </summary>
		static void OnMainLabelChanged(BindableObject bindable, string oldValue, string newValue)
		{
			((SMLinearTextCellAndImage)bindable)._labelMain.Text = newValue;
		}

		static void OnImageSourceChanged(BindableObject bindable, ImageSource oldValue, ImageSource newValue)
		{
			((SMLinearTextCellAndImage)bindable)._image.Source = newValue;
		}

		static void OnDisclosureVisibilityChanged(BindableObject bindable, bool oldValue, bool newValue)
		{
			((SMLinearTextCellAndImage)bindable)._disclosure.IsVisible = newValue;
		}

		#endregion

		/// <summary>
		/// Skips execution when no command is set or CanExecute(null) returns false.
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
