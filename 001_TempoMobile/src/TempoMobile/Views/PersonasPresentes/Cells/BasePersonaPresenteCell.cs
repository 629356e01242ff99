/*
 * Builds the shared row used for people lists: a 10-wide state strip, a 60x60 circular photo and a
 * two-line text block with the bound CompleteName and Departamento, followed by a one-unit divider
 * line. The whole layout is assembled in the constructor. It first calls the overridable
 * SetActionInCell to fill the context menu, and later, while building the photo, calls the
 * abstract SetPersonImageSource so that subclasses can bind or fix the picture. Subclasses
 * therefore choose the menu actions and the photo source, while the rest of the row is shared.
 */
using Xamarin.Forms;
using FenveRix.Extensions;
using ImageCircle.Forms.Plugin.Abstractions;
using FenveRix.Controls;
using TempoMobile.Core;
using TempoMobile.Styles;

namespace TempoMobile.Views.PersonasPresentes.Cells
{
	public abstract class BasePersonaPresenteCell : ViewCell
	{
		/// <summary>
		/// Both virtual hooks run while this base constructor is still executing, so an override
		/// must not rely on state set in a derived constructor body.
		/// </summary>
		public BasePersonaPresenteCell()
		{
			SetActionInCell();
			View completeNameLayout = GetCompleteNameLayout();
            View departmentLayout = GetDepartmentLayout();
			StackLayout simpleItemLayout = new StackLayout()
			{
                Padding = new Thickness(0, 2),
                Spacing = 0,
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Children =
				{
					completeNameLayout,
                    departmentLayout
				}
			};

			// Children go into columns 0, 1 and 2 of the grid from GetGridEntryCellLayout, each
			// spanning all three rows, which is why the fixed column widths of 10 and 60 match the
			// state strip and the 60-wide photo.
			Grid gridLayout = GetGridEntryCellLayout()
				.AddChildren(GetStateLayout(), 0, 1, 0, 3)
				.AddChildren(GetProfileImageLayout(), 1, 2, 0, 3)
				.AddChildren(simpleItemLayout, 2, 3, 0, 3);

            // The grid sits above a StackLayout with HeightRequest 1 in a darker main color; with
            // Spacing 0 that strip lies directly under the row and acts as its separator line.
            var mainStackLayout = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = ColorExtensions.BackGroundColor(),
                Children = {
                    gridLayout,
                    new StackLayout {
                        BackgroundColor = Colors.GetMainColor().Darker(),
                        HeightRequest = 1
                    }
                }
            };
            View = mainStackLayout;
		}

		/// <summary>
		/// The default menu has one destructive Confirmar action whose command is bound to
		/// ConfirmCommand on the cell's BindingContext; an override replaces this action unless it
		/// also calls the base method.
		/// </summary>
		protected virtual void SetActionInCell()
		{
            MenuItem confirmarAction = new MenuItem() { Text = TMSettings.Textos.CONFIRMAR, IsDestructive = true };
            confirmarAction.SetBinding(MenuItem.CommandProperty, "ConfirmCommand");
            ContextActions.Add(confirmarAction);
		}

		protected abstract void SetPersonImageSource(View image);

		/// <summary>
		/// There are three equal star rows and three columns: 10 and 60 absolute units, then the
		/// remaining width for the text block, with ColumnSpacing 10 between them.
		/// </summary>
		private Grid GetGridEntryCellLayout()
		{
			Grid layout = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 10,
				RowDefinitions = 
				{
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
					new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
				},
				ColumnDefinitions = 
				{
					new ColumnDefinition { Width = new GridLength(10, GridUnitType.Absolute) },
					new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) },
					new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
				}
			};

			return layout;
		}

		private View GetStateLayout()
		{
			StackLayout stateLayout = new StackLayout { BackgroundColor = Colors.UndefinedColor };
			return stateLayout;
		}

		private View GetProfileImageLayout()
		{
            View image = null;
            // The control type depends on the platform: CircleImage everywhere except Android,
            // TMCircleImage on Android. Subclasses cast the image back using the same platform
            // test, so both tests must stay in step or the cast in SetPersonImageSource fails.
            if (Device.RuntimePlatform != Device.Android)
            {
                image = new CircleImage()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BorderThickness = 1,
                    HeightRequest = 60,
                    WidthRequest = 60,
                    Aspect = Aspect.AspectFill,
                    BorderColor = Colors.UndefinedColor
                };
            }
            else
            {
                image = new TMCircleImage()
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BorderThickness = 1,
                    HeightRequest = 60,
                    WidthRequest = 60,
                    ImageAspect = Aspect.Fill,
                    Placeholder = "user.png",
                    BorderColor = Colors.UndefinedColor
                };
            }

			// The bare control is handed to the subclass before it is wrapped, so the source or
			// binding is set on the image itself.
			SetPersonImageSource(image);

			// The SquareLayout gets the same 60x60 request as the image and centers it in the
			// 60-wide column.
			SquareLayout squareImage = new SquareLayout() { HeightRequest = 60, WidthRequest =  60, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            squareImage.AddChildren(image);

           return squareImage;
		}

		private View GetCompleteNameLayout()
		{
			Label completeName = new Label
			{
				FontSize = 18,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = ColorExtensions.TextColor()
			};
			// The full name is bound to CompleteName on the row item; tail truncation keeps long
			// names to one line.
			completeName.SetBinding(Label.TextProperty, "CompleteName");

			StackLayout stackLayout = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Padding = new Thickness(10, 0, 10, 0),
				Children = { completeName }
			};

			return stackLayout;
		}
		
        private View GetDepartmentLayout()
        {
            var cargo = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = ColorExtensions.TextColorGrayDarker()
            };
            // The second line shows Departamento in a smaller gray font and truncates the same
            // way.
            cargo.SetBinding(Label.TextProperty, "Departamento");

            StackLayout stackLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 0),
                Children = { cargo }
            };

            return stackLayout;
        }
	}
}
