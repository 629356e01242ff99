/*
 * Builds one list row that shows a person's state color, picture, name, department and comment,
 * all taken by binding from the row's item. The constructor stacks three text lines vertically and
 * places a colored state strip, the picture and that stack side by side in a three-column grid. It
 * then adds a thin separator line beneath the grid. The bound item needs StateColor, CompleteName,
 * Departamento and Comentario, plus Stream on Android or Image on other platforms.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using FenveRix.Controls;
using FenveRix.Extensions;
using TempoMobile.Styles;
using Xamarin.Forms;

namespace TempoMobile.Views.EquipoBloc.Cells
{
	public class PersonListViewCell : ViewCell
	{
        public PersonListViewCell()
		{
            var completeName = GetCompleteNameLayout();
            var department = GetDepartmentLayout();
            var comments = GetComentarioLayout();
            // Zero spacing puts name, department and comment directly on top of each other, in
            // that order.
            var info = new StackLayout
            {
                Padding = new Thickness(0,2),
                Spacing = 0,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                    {
                        completeName,department,comments
                    }
            };
			
            // Each entry is given as left column, right column, top row, bottom row. The strip
            // goes in column 0, the picture in column 1 and the text in column 2, each spanning
            // all three rows, so the text gets whatever width is left after 10 and 60 units.
            var cellLayout = this.GetGridEntryCellLayout()
                .AddChildren(GetStateLayout(), 0, 1, 0, 3)
                .AddChildren(GetProfileImageLayout(), 1, 2, 0, 3)
                .AddChildren(info, 2, 3, 0, 3);

            // Zero spacing puts the 1-unit-high box, filled with a darker main color, right under
            // the grid, where it serves as a divider between rows.
            var mainLayout = new StackLayout()
            {
                Spacing = 0,
                Children =
                {
                    cellLayout,
                    new StackLayout
                    {  
                        BackgroundColor=TempoMobile.Styles.Colors.GetMainColor().Darker(),
                        HeightRequest=1
                    }
                }
            };
            View = mainLayout;
        }

        /// <summary>
        /// Column widths of 10 and 60 fit the state strip and the 60x60 picture, and the star
        /// column takes the rest. Column spacing of 10 separates the three parts.
        /// </summary>
        Grid GetGridEntryCellLayout()
        {
            var layout = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 10,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowDefinitions =
                    { 
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }
                    },
                ColumnDefinitions =
                    {
                        new ColumnDefinition{Width=new GridLength(10)},
                        new ColumnDefinition{Width=new GridLength(60)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    }
            };
            return layout;
        }

        View GetStateLayout()
        {
            // An empty stack layout whose only visible content is its background, bound to
            // StateColor, which turns column 0 into a colored strip.
            var circleState = new StackLayout();
            circleState.SetBinding(VisualElement.BackgroundColorProperty, "StateColor");
            return circleState;
        }

        View GetProfileImageLayout()
        {
            View image = null;
            // Android gets TMCircleImage fed by the Stream property, with a "user.png"
            // placeholder; other platforms get CircleImage fed by the Image property. Both use a
            // 60x60 size and a 1-unit border bound to StateColor, the same color as the strip.
            if (Device.RuntimePlatform != Device.Android)
            {
                image = new CircleImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BorderThickness=1,
                    HeightRequest = 60,
                    WidthRequest = 60,
                     Aspect= Aspect.AspectFill,
                };
                image.SetBinding(Image.SourceProperty, "Image");
                image.SetBinding(CircleImage.BorderColorProperty, "StateColor");
            }
            else {
                image = new TMCircleImage
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    BorderThickness = 1,
                    HeightRequest = 60,
                    WidthRequest = 60,
                    ImageAspect=Aspect.Fill,
                    Placeholder= "user.png"
                };
                image.SetBinding(TMCircleImage.StreamProperty, "Stream");
                image.SetBinding(TMCircleImage.BorderColorProperty, "StateColor");
            }
            
            // Wraps the picture in a centered 60x60 SquareLayout that matches the grid's 60-unit
            // column.
            var squareLayout = new SquareLayout
            {
                HeightRequest = 60,
                WidthRequest = 60,
                HorizontalOptions=LayoutOptions.Center,
                VerticalOptions=LayoutOptions.Center
            };
            squareLayout.AddChildren(image);
            return squareLayout;
        }

        View GetCompleteNameLayout()
        {
            // Name line: size 18 in the main text color, cut off at the end when too long, with 10
            // units of side padding like the other two lines.
            var label = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.TextColor = ColorExtensions.TextColor();
            label.SetBinding(Label.TextProperty, "CompleteName");

            var headerView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {
                    label
                }
            };
            return headerView;
        }

        View GetDepartmentLayout()
        {
            // Laid out like the name line but at size 14 in a darker gray.
            var label = new Label
            {
                FontSize = 14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            label.TextColor = ColorExtensions.TextColorGrayDarker();
            label.SetBinding(Label.TextProperty, "Departamento");

            var headerView = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {
                    label
                }
            };
            return headerView;
        }

        View GetComentarioLayout()
        {
            var label = new Label
            {
             
                FontSize =14,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                LineBreakMode=LineBreakMode.TailTruncation
            };
            // A light gray lightened by another 0.1 makes the comment the faintest of the three
            // lines.
            label.TextColor = ColorExtensions.TextColorGrayLigther().Lighten(0.1);
            label.SetBinding(Label.TextProperty, "Comentario");

            var headerView = new StackLayout
            {
                HorizontalOptions=LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10, 0, 10, 0),
                Children =
                {
                    label
                }
            };
            return headerView;
        }
    }
}
